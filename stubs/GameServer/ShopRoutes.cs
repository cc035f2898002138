// Stand-in for the game backend's shop: coin, gem and fuel packs, coins and fuel bought with gems, gems paid for, fuel spent per race.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameBackend
{
    /// <summary>A pack on sale: its quantity (coins, gems or fuel) for its price (gems, or money for gems).</summary>
    public class Pack { public string Id = Store.NewId(), Name; public int Quantity; public float Price; }

    public partial class Player
    {
        /// <summary>Gem packs the payment service reports paid and not yet added to the player's gems.</summary>
        public List<string> PaidGemPacks = new List<string>();
    }

    public partial class Store
    {
        public List<Pack> CoinPacks = new List<Pack> { new Pack { Name = "coins_500", Quantity = 500, Price = 10 }, new Pack { Name = "coins_3000", Quantity = 3000, Price = 50 } };
        public List<Pack> GemPacks = new List<Pack> { new Pack { Name = "gems_100", Quantity = 100, Price = 99 }, new Pack { Name = "gems_600", Quantity = 600, Price = 499 } };
        /// <summary>The fuel on sale: the game's buy request names no pack, so the one pack is sold; the tank holds StartFuel.</summary>
        public Pack FuelPack = new Pack { Name = "fuel_1", Quantity = 1, Price = 5 };

        /// <summary>The payment service's word that the player paid for this gem pack (payments are unpaid unless marked).</summary>
        public void MarkPaid(Player p, string gemPack) => p.PaidGemPacks.Add(gemPack);
    }

    public static partial class GameServer
    {
        static partial void MapShop(WebApplication a)
        {
            Map(a, "GET", "/api/public/v0/get-all-coins", false, c => Json(200, new { status = 200, success = true, coins_data = Store.CoinPacks.Select(k => Shown(k, "coins", "gems")) }));
            Map(a, "GET", "/api/public/v0/get-all-gems", false, c => Json(200, new { status = 200, success = true, gems = Store.GemPacks.Select(k => Shown(k, "gems", "INR")) }));
            Map(a, "GET", "/api/public/v0/get-all-fuels", false, c => Json(200, new { status = 200, success = true, fuels = new[] { Shown(Store.FuelPack, "fuel", "gems") } }));
            Map(a, "POST", "/api/private/v0/buy-coins-with-gem/{id}", true, BuyCoins);
            Map(a, "POST", "/api/private/v0/add-gems-to-user", true, AddGems);
            Map(a, "GET", "/api/private/v0/buy-fuel/{id}", true, BuyFuel);
            Map(a, "GET", "/api/private/v0/deduct-fuel/{id}", true, DeductFuel);
            Map(a, "GET", "/api/private/v0/update-fuel/{id}", true, c => c["id"] != c.Player.Id ? Say(403, "A player can only read their own fuel") : Json(200, new { status = 200, success = true, fuel_left = c.Player.Fuel }));
        }

        static object Shown(Pack k, string sold, string price) => new { _id = k.Id, name = k.Name, quantity = k.Quantity, amount = k.Price, game_currency = sold, currency = price, display = true };

        static IResult BuyCoins(Call c)
        {
            var p = c.Player;
            var pack = Store.CoinPacks.FirstOrDefault(k => k.Name == c["coin_pack"]);
            if (c["id"] != p.Id) return Say(403, "A player can only buy for themselves");
            if (pack == null) return Say(404, "Coin pack not found");
            if (p.Gems < pack.Price) return Say(409, "Not enough gems");
            p.Gems -= pack.Price;
            p.Coins += pack.Quantity;
            return Say(201, $"{pack.Quantity} coins bought for {pack.Price} gems");
        }

        static IResult AddGems(Call c)
        {
            var p = c.Player;
            if (c["user_id"] != p.Id) return Say(403, "A player can only add gems to themselves");
            var pack = Store.GemPacks.FirstOrDefault(k => p.PaidGemPacks.Contains(k.Name));
            if (pack == null) return Say(402, "No payment received");
            p.PaidGemPacks.Remove(pack.Name);
            p.Gems += pack.Quantity;
            return Say(200, $"{pack.Quantity} gems added");
        }

        static IResult BuyFuel(Call c)
        {
            var p = c.Player;
            var pack = Store.FuelPack;
            if (c["id"] != p.Id) return Say(403, "A player can only buy for themselves");
            if (p.Fuel + pack.Quantity > Store.StartFuel) return Say(409, "Max fuel reached");
            if (p.Gems < pack.Price) return Say(409, "Not enough gems");
            p.Gems -= pack.Price;
            p.Fuel += pack.Quantity;
            return Say(201, $"{pack.Quantity} fuel bought for {pack.Price} gems");
        }

        static IResult DeductFuel(Call c)
        {
            var p = c.Player;
            if (c["id"] != p.Id) return Say(403, "A player can only spend their own fuel");
            if (p.Fuel < 1) return Say(409, "No fuel left");
            p.Fuel--;
            p.FuelUsedAt = DateTime.UtcNow;
            return Json(200, new { status = 200, success = true, fuel_left = p.Fuel });
        }
    }
}
