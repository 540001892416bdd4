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

    [Fact]
    public void FloorButtonMovesTurnsAndTogglesItsPartsWhileBodiesStandOnIt()
    {
        Start();
        Play("wait 3");
        SceneManager.LoadScene("2");
        Play("wait 0.5");
        Transform pile = GameObject.Find("Pile").transform, box = GameObject.Find("Box").transform, spike = GameObject.Find("Spike").transform;
        Laser laser = Find<Laser>("Laser");
        FloorButton button = Find<FloorButton>("FloorButton");
        button.objects[0].waiting = 3;
        button.rot = new[] { new FloorButton.RotatableObkects { obj = spike, angle = 90, speed = 180 } };
        Find<Player>("Player").SetTo(At(2, -4));
        Play("wait 1.3");
        float z = pile.position.z;
        Assert.True(pile.position.x > 4.85f && !pile.GetComponent<PileMove>().enabled && !laser.active);
        Assert.Equal(90, spike.eulerAngles.y, 2);
        box.position = At(2, -4);
        Find<Player>("Player").SetTo(At(0, -4));
        Play("wait 1.5");
        Assert.True(!laser.active && pile.position.z == z);
        box.position = At(-2, -1);
        Play("wait 2.5");
        Assert.True(laser.active && pile.position.x == 4 && pile.GetComponent<PileMove>().enabled);
    }

    [Fact]
    public void LaserReflectsUpToItsLimitStopsAtSpikesKillsAndFades()
    {
        Laser laser = null;
        GameObject enemy = null;
        Engine.Build(() =>
        {
            laser = Make("Untagged", Vector3.zero, typeof(LineRenderer), typeof(Laser)).GetComponent<Laser>();
            laser.transform.eulerAngles = new Vector3(0, 45, 0);
            Make("Untagged", At(2.5f, 10), typeof(BoxCollider)).transform.localScale = new Vector3(1, 1, 20);
            Make("Untagged", At(-2.5f, 10), typeof(BoxCollider)).transform.localScale = new Vector3(1, 1, 20);
            Make("Spike", At(0, 12.5f), typeof(BoxCollider)).transform.localScale = new Vector3(4, 1, 1);
            Make("Player", At(0, -9));
            enemy = Make("Enemy", At(0, -3), typeof(SphereCollider), typeof(NavMeshAgent), typeof(Enemy));
            enemy.GetComponent<Enemy>().particles = Engine.NewPrefab("Boom");
            Make("Untagged", Vector3.zero, typeof(ParticleSystem)).transform.parent = enemy.transform;
        });
        LineRenderer line = laser.GetComponent<LineRenderer>();
        Engine.Frame();
        Assert.Equal(13, line.positions.Length);
        Assert.True(Vector3.Distance(At(0, 12), line.positions[12]) < 0.01f);
        laser.laserLimit = 2;
        Engine.Frame();
        Assert.Equal(7, line.positions.Length);
        enemy.transform.position = At(1, 1);
        Engine.Frame();
        Assert.False(enemy.activeSelf);
        laser.ChangeState();
        Engine.Run(0.2f);
        Assert.True(!laser.active && line.startWidth == 0);
        laser.ChangeState();
        Engine.Run(0.2f);
        Assert.True(laser.active && line.startWidth == 0.1f);
    }

    [Fact]
    public void PilesAndLocalMoversGoBackAndForthAndRotatorsSpin()
    {
        GameObject pile = null, local = null;
        Engine.Build(() =>
        {
            pile = Make("Untagged", Vector3.zero, typeof(PileMove), typeof(Rotate));
            pile.GetComponent<PileMove>().ToPosition = new Vector3(3, 5, 0);
            pile.GetComponent<Rotate>().speed = 90;
            local = Make("Untagged", At(5, 5), typeof(LocalMovement));
            local.transform.parent = Make("Untagged", At(5, 5)).transform;
            local.GetComponent<LocalMovement>().ToPosition = At(0, 2);
            local.GetComponent<LocalMovement>().smooth = true;
        });
        Engine.Run(1);
        Assert.True(pile.transform.position.x > 2.85f && pile.transform.position.y == 0 && local.transform.localPosition.z > 1.5f);
        Engine.Run(1);
        Assert.True(pile.transform.position.x < 0.2f && local.transform.localPosition.z < 1);
        Assert.Equal(180, pile.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void PushedBoxKeepsItsObstacleOnWhileMoving()
    {
        Rigidbody box = null, ball = null;
        Engine.Build(() =>
        {
            box = Make("Box", Vector3.zero, typeof(BoxCollider), typeof(Rigidbody), typeof(NavMeshObstacle), typeof(RigidBox)).GetComponent<Rigidbody>();
            box.GetComponent<NavMeshObstacle>().enabled = false;
            ball = Make("Player", At(-0.9f, 0), typeof(SphereCollider), typeof(Rigidbody)).GetComponent<Rigidbody>();
        });
        NavMeshObstacle o = box.GetComponent<NavMeshObstacle>();
        Engine.Run(0.1f);
        Assert.False(o.enabled);
        box.velocity = ball.velocity = At(2, 0);
        Engine.Run(0.5f);
        Assert.True(o.enabled);
        box.velocity = Vector3.zero;
        Engine.Frame();
        Assert.False(o.enabled);
    }

    [Fact]
    public void TouchedShieldsStickToTheBallAndLetEnemiesPassUntilTheLastEnds()
    {
        GameObject ball = null;
        GameObject[] s = new GameObject[2];
        Engine.Build(() =>
        {
            ball = Make("Player", Vector3.zero, typeof(SphereCollider), typeof(Rigidbody));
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
        Engine.Run(2.2f);
        Collider c = ball.GetComponent<Collider>();
        foreach (GameObject g in s)
            Assert.True(g.transform.parent == ball.transform && g.transform.position == ball.transform.position && g.GetComponent<NavMeshObstacle>().enabled
                && g.GetComponent<ParticleSystem>().emission.rate.constantMax >= 150 && g.GetComponent<ParticleSystem>().shape.radius >= 1 && c.isTrigger);
        while (s[0] && s[1]) Engine.Frame();
        Assert.True(c.isTrigger && Time.time > 7.3f);
        while (s[0] || s[1]) Engine.Frame();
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
        Find<InfinitySpawner>("InfinitySpawner").Enemy.GetComponent<Enemy>().Walking = false;
        Player p = Find<Player>("Player");
        Play("wait 6.1");
        Assert.Equal(3, GameObject.FindGameObjectsWithTag("Enemy").Length);
        Assert.Single(GameObject.FindGameObjectsWithTag("Untagged"), g => g.name == "LightShield(Clone)");
        p.transform.position = At(0, 20);
        p.SetTo(At(0, 20));
        Engine.Frame();
        Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
        p.transform.position = Vector3.zero;
        p.SetTo(Vector3.zero);
        Play("wait 18");
        Assert.Equal(12, GameObject.FindGameObjectsWithTag("Enemy").Length);
        Assert.InRange(System.Array.FindAll(GameObject.FindGameObjectsWithTag("Untagged"), g => g.name == "LightShield(Clone)").Length, 5, 7);
        Play("fps 20", "wait 6");
        Assert.Equal(12, GameObject.FindGameObjectsWithTag("Enemy").Length);
        p.KillByLaser();
        Assert.Equal("30.1", Find<GameManager>("GameManager").LevelName.text);
    }
}
