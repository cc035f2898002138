using UnityEngine;
using Xunit;

public class FrontEndTests : EngineTest
{
    [Fact]
    public void CarSelectionCyclesThroughTheCarsAndSavesTheChoice()
    {
        var scene = new SceneBuilder();
        var showroom = scene.Object("Showroom");
        var cars = new[] { scene.Object("Car0", showroom), scene.Object("Car1", showroom, false), scene.Object("Car2", showroom, false) };
        var selection = SceneBuilder.Add<N_CarSelection>(showroom, new { cars });
        scene.Wake();
        Engine.Step();

        selection.PreviousCar();
        Assert.True(cars[2].activeSelf);
        Assert.False(cars[0].activeSelf);
        selection.NextCar();
        selection.NextCar();
        selection.StartGame();

        Assert.True(cars[1].activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("selectedCar"));
    }
}
