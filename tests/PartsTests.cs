/*
 * Checks level parts one at a time: floor buttons, a pushable box, a reflecting laser, moving
 * piles, local movers, rotators, light shields and the Infinity spawner. Most tests load level 2
 * by name through Level and move the ball with touch input. The shield test builds its own scene
 * with Make, which creates an object with the given components, tags it and places it on the
 * ground plane with At.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PartsTests : GameTest
{
    static Vector3 At(float x, float z) { return new Vector3(x, 0, z); }
    static GameObject Make(string tag, Vector3 at, params System.Type[] parts)
    {
        GameObject g = new GameObject(tag, parts);
        g.tag = tag;
        g.transform.position = at;
        return g;
    }

    // Starts the game and loads level 2 from the menu.
    void Level()
    {
        Start();
        Play("wait 3");
        // Loads level 2 by name, bypassing level select.
        SceneManager.LoadScene("2");
        Play("wait 0.5");
    }

    [Fact]
    public void FloorButtonMovesTurnsAndTogglesItsPartsWhileBodiesStandOnIt()
    {
        Level();
        Transform pile = GameObject.Find("Pile").transform;
        Laser laser = Find<Laser>("Laser");
        LineRenderer line = laser.GetComponent<LineRenderer>();
        Play("touch 582 197", "wait 1.3");
        // While the ball stands on the button, the pile is pushed past x = 4.85 and stops, the
        // laser is off with a zero-width line, and the spike turns to 90 degrees.
        Assert.True(pile.position.x > 4.85f && !pile.GetComponent<PileMove>().enabled && !laser.active && line.startWidth == 0);
        Assert.Equal(90, GameObject.Find("Spike").transform.eulerAngles.y, 2);
        Play("touch 360 197", "wait 2");
        // Leaving the button restores everything, with the pile back at x = 4 and moving again.
        Assert.True(laser.active && line.startWidth == 0.1f && pile.position.x == 4 && pile.GetComponent<PileMove>().enabled);
    }

    [Fact]
    public void TheBallPushesTheBoxWhoseObstacleIsOnWhileItMovesOntoTheFloorButton()
    {
        Level();
        Transform box = GameObject.Find("Box").transform;
        NavMeshObstacle o = box.GetComponent<NavMeshObstacle>();
        // Walks the ball around the box and pushes it; the box's obstacle is on while it moves and
        // off once it rests.
        Play("touch 360 363", "wait 1", "touch 0 363", "wait 1.5", "touch 0 529", "wait 1", "touch 471 529", "wait 1");
        Assert.True(box.position.x > -1 && o.enabled);
        Play("wait 1", "touch 471 662", "wait 1");
        Assert.False(o.enabled);
        Play("touch 582 662", "wait 1", "touch 582 253", "wait 2.5");
        // With the box on the button the laser stays off and the spike turns to 180, even after
        // the ball leaves.
        Assert.True(box.position.z < -4 && !Find<Laser>("Laser").active);
        Assert.Equal(180, GameObject.Find("Spike").transform.eulerAngles.y, 2);
        Play("touch 582 450", "wait 1");
        Assert.False(Find<Laser>("Laser").active || o.enabled);
    }

    [Fact]
    public void LaserReflectsOffTheWallKillsWhatItHitsAndStopsAtItsLimitOrASpike()
    {
        Level();
        LineRenderer line = Find<LineRenderer>("Laser");
        Assert.Equal(5, line.positions.Length);
        // The beam bounces off the wall; point 3 sits at (-4, -5.5) and the last point runs past z
        // = -50.
        Assert.True(Vector3.Distance(At(-4, -5.5f), line.positions[3]) < 0.01f && line.positions[4].z < -50);
        GameObject enemy = GameObject.Find("Enemy");
        enemy.transform.position = At(-2, -7.5f);
        Play("wait 0.1");
        // An enemy placed in the beam is killed within 0.1 seconds.
        Assert.False(enemy.activeSelf);
        line.GetComponent<Laser>().laserLimit = 1;
        Play("wait 0.1");
        // A limit of 1 cuts the line to four points.
        Assert.Equal(4, line.positions.Length);
        line.GetComponent<Laser>().laserLimit = 10;
        GameObject.Find("Spike").transform.position = At(-2, -7.5f);
        Play("wait 0.1");
        // A spike placed in the beam gives seven points with limit 10, the last at (-2.5, -7).
        Assert.Equal(7, line.positions.Length);
        Assert.True(Vector3.Distance(At(-2.5f, -7), line.positions[6]) < 0.01f);
    }

    [Fact]
    public void PilesAndLocalMoversGoBackAndForthAndRotatorsSpin()
    {
        Level();
        Transform pile = GameObject.Find("Pile").transform, mover = GameObject.Find("Mover").transform, spinner = GameObject.Find("Spinner").transform;
        // The waits sample each mover at points of its cycle.
        Play("wait 0.25");
        Assert.True(mover.position.x > 3.3f && pile.position.z < 1);
        Play("wait 0.75");
        Assert.True(mover.position.x < 2.3f);
        Play("wait 0.5");
        Assert.True(pile.position.z > 1.5f);
        Play("wait 1");
        Assert.True(pile.position.z < 1 && pile.position.x == 4);
        // By now the spinner has turned to about 268.5 degrees.
        Assert.Equal(268.5f, spinner.eulerAngles.y, 1);
    }

    [Fact]
    public void TouchedShieldsStickToTheBallAndLetEnemiesPassUntilTheLastEnds()
    {
        GameObject ball = null;
        GameObject[] s = new GameObject[2];
        Engine.Build(() =>
        {
            ball = Make("Player", Vector3.zero, typeof(SphereCollider), typeof(Rigidbody));
            // Two shields sit at x = 1 and x = 2 with zero emission, radius 0.1, obstacles off and
            // trigger colliders; the ball rolls through both at 4 units per second.
            for (int i = 0; i < 2; i++)
            {
                s[i] = Make("Untagged", At(i + 1, 0), typeof(ParticleSystem), typeof(NavMeshObstacle), typeof(SphereCollider), typeof(LightShield));
                ParticleSystem.EmissionModule e = s[i].GetComponent<ParticleSystem>().emission;
                e.rate = new ParticleSystem.MinMaxCurve(0);
                ParticleSystem.ShapeModule sh = s[i].GetComponent<ParticleSystem>().shape;
                sh.radius = 0.1f;
                s[i].GetComponent<NavMeshObstacle>().enabled = false;
                s[i].GetComponent<SphereCollider>().isTrigger = true;
            }
        });
        ball.GetComponent<Rigidbody>().velocity = At(4, 0);
        // After 2.2 seconds both shields should sit on the ball as children, with obstacles on,
        // emission of at least 150, radius of at least 1, and the ball's collider a trigger.
        Engine.Run(2.2f);
        Collider c = ball.GetComponent<Collider>();
        foreach (GameObject g in s)
            Assert.True(g.transform.parent == ball.transform && g.transform.position == ball.transform.position && g.GetComponent<NavMeshObstacle>().enabled
                && g.GetComponent<ParticleSystem>().emission.rate.constantMax >= 150 && g.GetComponent<ParticleSystem>().shape.radius >= 1 && c.isTrigger);
        while (s[0] && s[1]) Engine.Frame();
        // When the first shield is gone, after 7.3 seconds, the remaining one keeps the collider a
        // trigger.
        Assert.True(c.isTrigger && Time.time > 7.3f);
        while (s[0] || s[1]) Engine.Frame();
        // Only when the last is gone, before 9.2 seconds, does the collider turn solid.
        Assert.True(!c.isTrigger && Time.time < 9.2f);
    }

    [Fact]
    public void InfinitySpawnsEnemiesAndShieldsHidesFarEnemiesAndShowsTheSecondsOnDeath()
    {
        Start();
        Play("wait 3");
        PlayerPrefs.SetInt("SHR", 37);
        SceneManager.LoadScene("Infinity");
        Engine.Frame();
        // Turns walking off on the spawner's Enemy before the waits begin.
        Find<InfinitySpawner>("InfinitySpawner").Enemy.GetComponent<Enemy>().Walking = false;
        Player p = Find<Player>("Player");
        FieldOfView f = p.GetComponent<FieldOfView>();
        Play("wait 6.1");
        // After 6.1 seconds the view mesh has resolution 2 and a vertex at x = -2.5, with three
        // enemies and one shield clone present.
        Assert.True(f.meshResolution == 2 && System.Array.Exists(f.viewMeshFilter.mesh.vertices, v => v.x == -2.5f));
        Assert.Equal(3, GameObject.FindGameObjectsWithTag("Enemy").Length);
        Assert.Single(GameObject.FindGameObjectsWithTag("Untagged"), g => g.name == "LightShield(Clone)");
        p.transform.position = At(0, 20);
        // Moving the ball far away through both the transform and SetTo hides every enemy on the
        // next frame and drops the mesh resolution to 0.5.
        p.SetTo(At(0, 20));
        Engine.Frame();
        Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
        Assert.Equal(0.5f, f.meshResolution);
        p.transform.position = Vector3.zero;
        p.SetTo(Vector3.zero);
        Play("wait 18");
        // Back at the origin, 18 more seconds bring 12 enemies and 5 to 7 shields, and running at
        // 20 frames per second keeps the count at 12.
        Assert.Equal(12, GameObject.FindGameObjectsWithTag("Enemy").Length);
        Assert.InRange(System.Array.FindAll(GameObject.FindGameObjectsWithTag("Untagged"), g => g.name == "LightShield(Clone)").Length, 5, 7);
        Play("fps 20", "wait 6");
        Assert.Equal(12, GameObject.FindGameObjectsWithTag("Enemy").Length);
        p.KillByLaser();
        // The level name shows the seconds survived, 30.1, matching the 6.1 + 18 + 6 seconds
        // waited.
        Assert.Equal("30.1", Find<GameManager>("GameManager").LevelName.text);
    }
}
