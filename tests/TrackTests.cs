/*
 * Places single obstacles or a second car just ahead of the player on a cleared track and checks
 * what each contact does. Barriers slow the car or are smashed by the truck, and boosts and
 * pickups raise speed or start a burnout. Cars rear-end, dodge, swerve and push each other between
 * lanes. Car spawns before launch, so only speeds set by the test decide each contact.
 */
using UnityEngine;
using Xunit;

public class TrackTests : HostTest
{
    /// <summary>
    /// Every obstacle goes 1 unit ahead of the player; setting type after spawning selects which
    /// kind it is.
    /// </summary>
    Obstacle Obstacle(EObstacle type)
    {
        Obstacle obstacle = Ahead<Obstacle>("Obstacle", 1f);
        obstacle.type = type;
        return obstacle;
    }

    [Fact]
    public void ABarrierSlowsTheCarAndTipsOver()
    {
        StartRace();
        ClearTrack();
        Launch();
        Obstacle barrier = Obstacle(EObstacle.Barrier);
        float speed = player.speed;
        Run("wait 0.4");
        Assert.True(player.speed < speed);
        // The barrier tips forward, so its x angle rises above zero.
        Assert.True(barrier.barrier.localEulerAngles.x > 0f);
        Assert.NotEqual(Vector3.zero, HUD.Instance.gui_speedo.transform.position);
    }

    [Fact]
    public void TheTruckSmashesBarriers()
    {
        // Setting truckCodeEntered first lets the race start with the truck.
        PlayerData.truckCodeEntered = true;
        StartRace("Truck");
        ClearTrack();
        Launch();
        Obstacle barrier = Obstacle(EObstacle.Barrier);
        float speed = player.speed;
        Assert.Contains(Run("wait 0.4"), s => s.StartsWith("[sound] BarrierSmash"));
        Assert.False(barrier.barrier.gameObject.activeInHierarchy);
        // The truck keeps gaining speed through the barrier instead of slowing.
        Assert.True(player.speed > speed);
    }

    [Fact]
    public void ABoostPadBoostsOnce()
    {
        StartRace();
        ClearTrack();
        Launch();
        // The wait lets the launch settle first; one pad plays exactly one boost sound and lifts
        // speed past topSpeed.
        Run("wait 3");
        Obstacle(EObstacle.Boost);
        Assert.Single(Run("wait 0.4"), "[sound] boost");
        Assert.True(player.speed > player.topSpeed);
    }

    [Fact]
    public void PickupsRiseInPitchAndAFullBarStartsABurnout()
    {
        StartRace();
        ClearTrack();
        Launch();
        Obstacle(EObstacle.Pickups);
        string[] sounds = Run("wait 1");
        Assert.Contains("[sound] stud_collect", sounds);
        // One obstacle holds five pickups, and later ones play at higher pitch, such as 1.04.
        Assert.Contains("[sound] stud_collect pitch 1.04", sounds);
        Assert.Equal(5, player.numPickupsCollected);
        Assert.Equal(0f, player.burnout);

        // With 10 already collected, five more fill the bar and start a burnout, which runs out
        // within 3 s.
        player.numPickupsCollected = 10;
        Obstacle(EObstacle.Pickups);
        Run("wait 0.3");
        Assert.True(player.burnout > 0f);
        Run("wait 3");
        Assert.Equal(0f, player.burnout);
    }

    /// <summary>An F1 on the player's lane, gap ahead of it; before launch nothing moves.</summary>
    Vehicle Car(float gap)
    {
        StartRace();
        ClearTrack();
        return Ahead<Vehicle>("F1", gap);
    }

    [Fact]
    public void ARearEndPutsTheRearCarBehindAndSlowsIt()
    {
        Vehicle car = Car(0.1f);
        player.speed = 3f;
        Run("wait 0.01");
        // From a 0.1 gap at speed 3, contact leaves the cars 0.198 apart, with the rear car
        // stopped and stamped with the current time.
        Assert.Equal(0.198f, Vector3.Distance(player.transform.position, car.transform.position), 3);
        Assert.Equal(0f, player.speed);
        Assert.Equal(Time.time, player.lastCollisionTime);
        Assert.NotEqual(Vector3.zero, HUD.Instance.gui_speedo.transform.position);
    }

    [Fact]
    public void NoCollisionInTheCoolDownOnAnotherLaneOrWithBothOffset()
    {
        Vehicle car = Car(0.1f);
        // The stamp puts the player in cool-down; the car then leaves the lane, and finally both
        // sit offset 0.5 on the same side, so no contact ever registers.
        player.lastCollisionTime = Time.time;
        Run("wait 0.01");
        car.ChangeLane(-1, 1f);
        car.normXOffset = 0f;
        Run("wait 0.6");
        player.normXOffset = car.normXOffset = 0.5f;
        car.track = player.track;
        Run("wait 0.01");
        Assert.Equal(float.NegativeInfinity, car.lastCollisionTime);
        Assert.Equal(0f, car.speed);
    }

    [Fact]
    public void AnAICarClosingFastSwerves()
    {
        // A car starting 0.3 behind at speed 1 closes on the still player and swerves to another
        // lane.
        Vehicle car = Car(-0.3f);
        car.speed = 1f;
        Run("wait 0.01");
        Assert.NotEqual(0, car.changeLane);
        Assert.NotEqual(player.track, car.track);
    }

    [Fact]
    public void ABurnoutKnocksTheOtherCarAside()
    {
        Vehicle car = Car(0.1f);
        // A burnout that has just begun knocks the car one lane left and stamps its collision
        // time.
        player.lastBurnoutTime = Time.time;
        Run("wait 0.01");
        Assert.Equal(-1, car.changeLane);
        Assert.Equal(Time.time, car.lastCollisionTime);
    }

    [Fact]
    public void AnOffsetCarPushesTheOtherIntoAFreeLaneOrStopsIt()
    {
        Vehicle car = Car(0.1f);
        car.speed = 2f;
        // An offset of 0.5 pushes the car into tracks[1]; pushing the other way finds no free
        // lane, so the car stays, stops and is stamped.
        player.normXOffset = 0.5f;
        Run("wait 0.01");
        Assert.Equal(TrackManager.Instance.tracks[1], car.track);

        car = Car(0.1f);
        car.speed = 2f;
        player.normXOffset = -0.5f;
        Run("wait 0.01");
        Assert.Equal(player.track, car.track);
        Assert.Equal(0f, car.speed);
        Assert.Equal(Time.time, car.lastCollisionTime);
    }
}
