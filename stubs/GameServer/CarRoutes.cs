// Stand-in for the game backend's car routes: the car catalogue with per-level stats and upgrade prices, the free car claim, owned (NFT) cars and their upgrades.
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameBackend
{
    /// <summary>A car of the catalogue, of class 0..4 (F, C, B, A, S); a free one can be claimed as the player's first car.</summary>
    public class CarModel
    {
        public string Id, Name;
        public int Class;
        public bool Free;

        /// <summary>Coins to reach this level (0..5) from the one below.</summary>
        public int Price(int level) => 100 * (Class + 1) * level;

        public object Stats(int level) => new
        {
            maxHealth = 40 + 7 * Class + 4 * level, topSpeed = 14 + 2 * Class + level, accleration = 2 + 0.25f * (Class + level),
            acclerationTime = 4 - 0.25f * Class, DeacclerationTime = 2, handling = 20 + 3 * (Class + level), nitro = 50 + 5 * level,
            obstacleDodgeProbability = 50 + 5 * Class, powerUseProbability = 50 + 5 * Class, priceToUpgrade = Price(level),
        };
    }

    /// <summary>An owned car: id is its NFT id, level 0..5.</summary>
    public partial class Car { public int level; }

    public partial class Store
    {
        public const int CarLevels = 6;
        public readonly List<CarModel> CarModels = new List<CarModel>
        {
            new CarModel { Id = "car-rookie", Name = "Rookie", Class = 0, Free = true },
            new CarModel { Id = "car-scout", Name = "Scout", Class = 0, Free = true },
            new CarModel { Id = "car-striker", Name = "Striker", Class = 1 },
            new CarModel { Id = "car-viper", Name = "Viper", Class = 2 },
            new CarModel { Id = "car-phantom", Name = "Phantom", Class = 3 },
            new CarModel { Id = "car-apex", Name = "Apex", Class = 4 },
        };
        int nftCount;

        public Car GiveCar(Player p, string modelId)
        {
            var car = new Car { id = (++nftCount).ToString(), name = CarModels.First(m => m.Id == modelId).Name, car_uid = modelId };
            p.Cars.Add(car);
            return car;
        }
    }

    public static partial class GameServer
    {
        static partial void MapCars(WebApplication a)
        {
            Map(a, "GET", "/api/public/v0/get-all-car-stats", false, c => Json(200, new { status = 200, message = "Car stats", car_data = Store.CarModels.Select(CarData) }));
            Map(a, "GET", "/api/public/v0/get-all-cars", false, c => Json(200, new { status = 200, car_data = Store.CarModels.Where(m => m.Free).Select(CarData) }));
            Map(a, "POST", "/api/private/v0/get-nft-cars", true, OwnedCars);
            Map(a, "POST", "/api/private/v0/save-nft-car/{id}", true, SaveCar);
            Map(a, "POST", "/api/private/v0/upgrade-nft-car/{id}", true, UpgradeCar);
        }

        static object CarData(CarModel m) => new
        {
            _id = m.Id, car_name = m.Name, car_class = "FCBAS"[m.Class].ToString(), car_stats = Enumerable.Range(0, Store.CarLevels).Select(m.Stats),
        };

        /// <summary>The cars of a wallet; a player without one asks for their own.</summary>
        static IResult OwnedCars(Call c)
        {
            var p = c["wallet_address"] == "" ? c.Player : Store.ByWallet(c["wallet_address"]);
            var cars = (p?.Cars ?? new List<Car>()).Select(car => new { car.car_uid, car_level = car.level, nft_id = int.Parse(car.id) });
            return Json(200, new { status = 200, success = true, user_owned_cars = cars });
        }

        static IResult SaveCar(Call c)
        {
            if (c["id"] != c.Player.Id) return Say(403, "A player can only claim a car for themselves");
            if (c.Player.ClaimedFreeNft) return Say(409, "The free car was already claimed");
            if (!Store.CarModels.Any(m => m.Free && m.Id == c["car_uid"])) return Say(404, "No free car with this id");
            var car = Store.GiveCar(c.Player, c["car_uid"]);
            c.Player.ClaimedFreeNft = true;
            return Say(201, car.name + " is yours");
        }

        static IResult UpgradeCar(Call c)
        {
            if (c["id"] != c.Player.Id) return Say(403, "A player can only upgrade their own cars");
            var car = c.Player.Cars.FirstOrDefault(x => x.id == c["nft_id"] && x.car_uid == c["car_uid"]);
            if (car == null) return Say(404, "You do not own this car");
            if (car.level >= Store.CarLevels - 1) return Say(400, "The car is at its top level");
            int price = Store.CarModels.First(m => m.Id == car.car_uid).Price(car.level + 1);
            if (c.Player.Coins < price) return Say(400, "Not enough coins");
            c.Player.Coins -= price;
            car.level++;
            return Say(201, $"{car.name} upgraded to level {car.level + 1}");
        }
    }
}
