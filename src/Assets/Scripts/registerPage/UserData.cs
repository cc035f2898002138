/*
 * Holds the fields JsonUtility reads from a login reply.
 */
using UnityEngine;

public class UserData 
{
    public string _id;
    public string email;
    public string user_id;
    public string img_url;
    public string access_token;
}
