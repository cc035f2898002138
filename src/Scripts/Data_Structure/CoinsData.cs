/*
 * Shapes for the coin shop JSON: a reply with a status, a success flag and an array of coin packs,
 * each with an id, a name, a gem amount and a coin quantity.
 */
using Newtonsoft.Json;
using System;

[Serializable]
public class CoinsData 
{
    public int status;
    public bool success;
    public Coins[] coins_data;
}

public class Coins
{
    public string _id;

    public string name;

    public string image_url;

    public int quantity;

    public string game_currency;

    public float amount;

    public string currency;

    public bool display;

    public bool created_in_unity;

    public bool needs_update;
}
