/*
 * Drives the example through Program.Load and Program.Run, the same path the console commands
 * take, then checks each gameplay rule by reading the live world through GameObject.Find,
 * FindObjectOfType and reflection on private fields. Every test begins by loading a scene, which
 * clears the shared static world, so no test depends on one run before it. The helpers place
 * copies of the scene's own prefabs, measure one frame of player movement, and pick the Level
 * container's children by name. Frame counts in the asserts convert at 60 frames and 50 fixed
 * steps a second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine's world is one static scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job of JOBS.md, through the example's scenes and commands, then the rules they rest on.</summary>
public class JobTests
{
    /// <summary>
    /// Lets the helpers reach private fields such as currentParts, references and status.
    /// </summary>
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    private static Transform Player => GameObject.Find("Player").transform;
    private static Transform Level => GameObject.Find("Level").transform;
    private static Material Ground => GameObject.Find("Ground").GetComponent<Renderer>().sharedMaterial;
    private static float Timer => GameObject.Find("Timer").transform.localScale.x;
    /// <summary>
    /// Reads TailController's private list by name. If the field is renamed, GetField returns null
    /// and the read throws.
    /// </summary>
    private static List<Transform> Parts => Field<List<Transform>>(Find<TailController>(), "currentParts");

    /// <summary>
    /// The default one-frame hold runs Awake and Start for the freshly built scene before any
    /// check.
    /// </summary>
    private static void StartLevel(string command = "hold - 1")
    {
        Program.Load("Level");
        Program.Run(command);
    }

    private static T Find<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

    private static T Field<T>(object owner, string name) => (T)owner.GetType().GetField(name, Members).GetValue(owner);

    /// <summary>Puts a copy of one of the scene's own prefabs at a point, as LevelGenerator would.</summary>
    private static Transform Place(Transform prefab, Vector3 at)
    {
        // The copy keeps the prefab's rotation; its ObjectRemover, if it has one, is pointed at
        // the live player object.
        Transform placed = UnityEngine.Object.Instantiate(prefab, at, prefab.rotation);
        placed.GetComponent<ObjectRemover>()?.player = Player.gameObject;
        return placed;
    }

    /// <summary>
    /// Gives the difference of positions across one frame with the keys held, so both heading and
    /// speed show in one vector.
    /// </summary>
    private static Vector3 Step(string keys)
    {
        Vector3 before = Player.position;
        Program.Run($"hold {keys} 1");
        return Player.position - before;
    }

    /// <summary>
    /// Clones are named after their prefab plus "(Clone)", and only direct children of Level count.
    /// </summary>
    private static Transform[] Children(string name) =>
        Enumerable.Range(0, Level.childCount).Select(Level.GetChild).Where(t => t.gameObject.name == name).ToArray();

    [Fact]
    public void PlayGame_RemovesTheMenuMusicAndLoadsTheLevel()
    {
        Program.Load("MainMenu");
        Program.Run("hold - 1");
        string status = Program.Run("click PlayGame");
        Assert.StartsWith("scene=Level", status);
        Assert.Contains("music=0", status);
    }

    [Fact]
    public void ShowCredits_LoadsTheCredits()
    {
        Program.Load("MainMenu");
        Assert.StartsWith("scene=Credits", Program.Run("click ShowCredits"));
    }

    [Fact]
    public void MainMenu_LoadsTheMenu()
    {
        Program.Load("Credits");
        Assert.StartsWith("scene=MainMenu", Program.Run("click MainMenu"));
    }

    [Fact]
    public void ExitGame_Quits()
    {
        Program.Load("MainMenu");
        Assert.Equal("quit", Program.Run("click ExitGame"));
    }

    [Fact]
    public void Music_SurvivesSceneLoadsAndNeverPlaysTwice()
    {
        Program.Load("MainMenu");
        GameObject music = GameObject.Find("Music");
        Program.Run("click ShowCredits");
        Program.Run("click MainMenu");
        Assert.Contains("music=1", Program.Run("hold - 1"));
        Assert.Same(music, GameObject.Find("Music"));
    }

    [Fact]
    public void Steering_DTurnsRightAndATurnsLeftAtFullSpeedUpToTheLimit_SSlows()
    {
        StartLevel("hold D 30");
        Vector3 right = Step("D");
        // At the turn limit a D step goes 45 degrees right at full speed: 0.25 / √2 ≈ 0.177 on x
        // and the same on z.
        Assert.Equal(0.25 / Math.Sqrt(2), right.x, 3);
        Assert.Equal(right.z, right.x, 3);
        // Sixty frames of A swing the heading to the left limit, where x and z move by equal
        // amounts with opposite signs.
        Program.Run("hold A 60");
        Vector3 left = Step("A");
        Assert.Equal(-left.z, left.x, 3);
        // Holding S halves the step from 0.25 to 0.125.
        Assert.Equal(0.125, Vector3.Distance(new Vector3(), Step("S")), 3);
        Vector3 before = Player.position;
        Host.Frame(1 / 30f); // twice as far in a frame twice as long
        // 0.5 is the full-speed 0.25 doubled, so S no longer slows the player once it is released.
        Assert.Equal(0.5, Vector3.Distance(before, Player.position), 3);
    }

    [Fact]
    public void Tail_StartsWithFourPartsEachFollowingThePartBeforeAtItsDistance()
    {
        // Forty frames of D turn the player, so the check follows a curved path rather than a
        // straight one.
        StartLevel("hold D 40");
        Assert.Equal(4, Find<Player>().Health);
        Assert.Equal(4, Children("Tail(Clone)").Length);
        Transform previous = Player;
        foreach (Transform part in Parts)
        {
            // Each part sits exactly its spawn distance of 1 behind the one before it, starting
            // from the player.
            Assert.Equal(1, Vector3.Distance(previous.position, part.position), 3);
            previous = part;
        }
    }

    [Fact]
    public void Obstacle_CostsOneHealthAndOnePart_ATouchAtZeroRestarts()
    {
        StartLevel();
        Transform rock = Find<LevelGenerator>().obstaclePrefabs[0];
        Place(rock, Player.position);
        // After StartLevel's frame, three more frames reach 0.0667 s, so fixed steps run at 0.02,
        // 0.04 and 0.06 s and the overlap with the rock is found.
        Program.Run("hold - 3");
        Assert.Equal(3, Find<Player>().Health);
        Assert.Equal((3, 3), (Parts.Count, Children("Tail(Clone)").Length));

        // With health at zero, the next touch restarts the run, which puts the player back at the
        // origin.
        Find<Player>().Health = 0;
        Place(rock, Player.position);
        Program.Run("hold - 3");
        Assert.Equal(new Vector3(), Player.position);
    }

    [Fact]
    public void Gate_SpeedsUpTurnsQuickerAndRefillsTheTimer()
    {
        // Thirty frames first drain the timer, so its refill by the gate can be seen.
        StartLevel("hold - 30");
        Place(Find<LevelGenerator>().FinishLinePrefab, Player.position);
        Program.Run("hold - 2");
        // One gate raises Speed to 1.25 and TurnRate to 1.05, from the 1 and 1 that a restarted
        // run has.
        Assert.Equal(1.25f, Find<Player>().Speed);
        Assert.Equal(1.05f, Find<Player>().TurnRate);
        Assert.True(Timer > 0.99f);
    }

    [Fact]
    public void Countdown_ShrinksTheTimerOverTenSecondsAndRestartsAtZero()
    {
        StartLevel();
        Find<LevelGenerator>().spawnRate = 1000; // nothing in the way
        Program.Run("hold - 299");
        // With StartLevel's one frame, 300 frames make 5 s of the 10 s countdown, so the timer is
        // at half its width.
        Assert.Equal(0.5, Timer, 2);
        // 601 frames in all are 10.017 s, just past the countdown, so the run has restarted and
        // the player is at the origin.
        Program.Run("hold - 301");
        Assert.Equal(new Vector3(), Player.position);
    }

    [Fact]
    public void Restart_ClearsTheLevelAndStops_ASecondLaterTheRunIsWhole()
    {
        StartLevel("hold D 20");
        Place(Find<LevelGenerator>().FinishLinePrefab, Player.position);
        Find<Player>().Health = 0;
        Place(Find<LevelGenerator>().obstaclePrefabs[0], Player.position);
        // The gate lifts speed to 1.25, and the zero-health touch restarts the run within this
        // same hold.
        string stopped = Program.Run("hold D 30");
        // Right after the restart the player stays at the origin even with D held. Health reads
        // -1, speed keeps the gate's 1.25, and Level is empty.
        Assert.Contains("player=(0.00,0.00,0.00) health=-1 speed=1.25", stopped);
        Assert.Contains("level=0", stopped);

        Program.Run("hold - 40");
        // Forty more frames bring the run back whole: four health, speed and turn rate of 1, four
        // parts and a nearly full timer.
        Assert.Equal((4, 1f, 1f, 4), (Find<Player>().Health, Find<Player>().Speed, Find<Player>().TurnRate, Children("Tail(Clone)").Length));
        Assert.True(Timer > 0.98f);
    }

    [Fact]
    public void LevelGenerator_PlacesObstaclesAheadEverySpawnRate_GatesAt50Then110()
    {
        StartLevel();
        // A fixed seed makes the spawn positions repeatable; rocks land within half the
        // spawnWideness of 20 on either side of x = 0.
        UnityEngine.Random.InitState(1);
        Program.Run("hold - 60");
        Transform[] rocks = Children("Rock(Clone)");
        Assert.Equal(4, rocks.Length);
        Assert.All(rocks, r => Assert.InRange(r.position.x, -10, 10));
        Assert.All(rocks, r => Assert.True(r.position.z > Player.position.z));

        // The player is moved straight to each z. A gate appears once the player passes 50 and a
        // second once it passes 110, giving 0, 1, 1, 2.
        int[] gates = new[] { 45f, 50.5f, 105f, 110.5f }.Select(z =>
        {
            Player.position = new Vector3(0, 0, z);
            Program.Run("hold - 2");
            return Children("FinishLine(Clone)").Length;
        }).ToArray();
        Assert.Equal(new[] { 0, 1, 1, 2 }, gates);
    }

    [Fact]
    public void ObjectRemover_DestroysAnObstacleFartherThanMaxDistanceWithinASecond()
    {
        StartLevel();
        Transform rock = Find<LevelGenerator>().obstaclePrefabs[0];
        // The far rock starts 31 units behind the origin, beyond maxDistance 30. The near one is
        // about 20.6 away and stays.
        Transform far = Place(rock, new Vector3(0, 0, -31)), near = Place(rock, new Vector3(5, 0, 20));
        Program.Run("hold - 60");
        Assert.DoesNotContain(far.gameObject, Host.Objects);
        Assert.Contains(near.gameObject, Host.Objects);
    }

    [Fact]
    public void Background_FillsASquareTurned45DegreesAheadWithTilesBetweenItsColours()
    {
        StartLevel();
        Transform tiles = GameObject.Find("Tiles").transform;
        Color from = Field<Color>(Find<BackgroundGenerator>(), "colorFrom"), to = Field<Color>(Find<BackgroundGenerator>(), "colorTo");
        Assert.Equal(2500, tiles.childCount);
        for (int i = 0; i < tiles.childCount; i++)
        {
            Vector3 p = tiles.GetChild(i).position;
            Assert.InRange(p.y, -1.006f, -0.994f);
            // Each tile lies inside a square turned 45 degrees: z - |x| and z + |x| both fall
            // between 1 and 200. At x = 0, z runs from 1 to 200; at x = 50, only from 51 to 150.
            Assert.InRange(p.z - Math.Abs(p.x), 0.999f, 200.001f);
            Assert.InRange(p.z + Math.Abs(p.x), 0.999f, 200.001f);
            // The red channel lies between colorFrom's 0.1 and colorTo's 0.6.
            Assert.InRange(tiles.GetChild(i).GetComponent<SpriteRenderer>().color.r, from.r, to.r);
        }
    }

    [Fact]
    public void Gradient_AdvancesTheHueEachFixedStep_WrapsIt_ColoursTheSharedMaterial()
    {
        StartLevel("hold - 60");
        GradientController gradient = Find<GradientController>();
        // 61 frames are 1.017 s, which hold 50 fixed steps of 0.02, so a hue growing from 0.5 to
        // 0.55 means 0.001 per step.
        Assert.Equal(0.55, gradient.hue, 3);
        Assert.Equal(Color.HSVToRGB(gradient.hue, 0.5f, 0.9f), Ground.GetColor("CustomColor"));
        gradient.hue = 0.9995f;
        // Starting just under 1, the hue passes 1 within a few steps and wraps back near 0 instead
        // of growing on.
        Program.Run("hold - 3");
        Assert.InRange(gradient.hue, 0f, 0.01f);
        gradient.hue = -0.5f;
        // A negative hue also wraps into the 0 to 1 range, landing just above 0.5.
        Program.Run("hold - 3");
        Assert.InRange(gradient.hue, 0.5f, 0.51f);
    }

    [Fact]
    public void Ground_FollowsThePlayerOnXAndZAndScrollsItsTextureWithParallax()
    {
        StartLevel("hold D 60");
        Vector3 player = Player.position;
        Assert.Equal(new Vector3(player.x, 0, player.z), GameObject.Find("Ground").transform.position);
        Vector4 uv = Ground.GetVector("Vector2_64637ACA");
        // The texture offset is minus the parallax of 0.5 times the position over 100. For
        // example, a player at x = 10 gives uv.x = -0.05.
        Assert.Equal(-0.5 * player.x / 100, uv.x, 4);
        Assert.Equal(-0.5 * player.z / 100, uv.y, 4);
    }

    [Fact]
    public void Cursor_EasesTowardTheMousePointOnTheGround()
    {
        Program.Load("MainMenu");
        // The top-right corner of the 1920 x 1080 screen.
        Program.Run("mouse 1920 1080");
        Program.Run("hold - 1");
        Transform cursor = GameObject.Find("Cursor").transform;
        // The expected point uses a depth of 10, the camera's height: up = 10 · tan 30° ≈ 5.774 on
        // z and right = up · 960/540 ≈ 10.264 on x.
        double up = 10 * Math.Tan(Math.PI / 6), right = up * 960 / 540;
        // After one frame the cursor, starting at the origin, has covered 4/60 of the way, about
        // 0.684.
        Assert.Equal(right * 4 / 60, cursor.position.x, 3);
        // Five more seconds let the cursor settle on the point.
        Program.Run("hold - 300");
        Assert.Equal(right, cursor.position.x, 2);
        Assert.Equal(up, cursor.position.z, 2);
    }

    [Fact]
    public void Camera_StaysAtThePlayerPlusItsOffset()
    {
        StartLevel("hold D 30");
        // Exact equality means the camera reaches the player's position plus its offset within the
        // same frame the player moves.
        Assert.Equal(Player.position + new Vector3(0, 10, -5), GameObject.Find("Main Camera").transform.position);
    }

    [Fact]
    public void OnValidate_GreenWhenReferencesAreSet_RedWhenOneIsMissing_ColoursTheMaterials()
    {
        StartLevel();
        // After the first frame, the ground's shared material already carries the colour of the
        // starting hue of 0.5.
        Assert.Equal(Color.HSVToRGB(0.5f, 0.5f, 0.9f), Ground.GetColor("CustomColor"));
        foreach ((Component check, string field) in new (Component, string)[]
                 { (Find<BackgroundGenerator>(), "references"), (Find<LevelGenerator>(), "references"), (Find<TailController>(), "status") })
        {
            Assert.Equal(Color.green, Field<Color>(check, field));
            // Clearing the container reference and calling OnValidate by hand turns each status
            // colour from green to red.
            check.GetType().GetField("container", Members).SetValue(check, null);
            check.GetType().GetMethod("OnValidate", Members).Invoke(check, null);
            Assert.Equal(Color.red, Field<Color>(check, field));
        }
    }

    [Fact]
    public void Health_IsClampedToFour_TheTailAddsNoPartPastItsPrefabsAndRemovesNoneFromAnEmptyTail()
    {
        StartLevel();
        Find<Player>().Health = 9;
        // Setting 9 stores 4.
        Assert.Equal(4, Find<Player>().Health);
        Find<TailController>().AddPart();
        // At full health the tail already holds one part per prefab, so AddPart adds none.
        Assert.Equal(4, Children("Tail(Clone)").Length);
        Find<Player>().Health = 0;
        Find<TailController>().RemovePart();
        // After health is set to zero, RemovePart leaves the list empty and throws nothing.
        Assert.Empty(Parts);
    }
}
