/*
 * Exercises tutorial pieces: polygon triangulation, SecureDataManager data across a restart, light
 * and shadow meshes cut by masked obstacles with eco mode tuning mesh resolution, and a scripted
 * tutorial run. The run drives the game with Play steps and Engine.Frame, then inspects objects
 * found by name. Tip texts are checked in the default language and, after Restart, in Russian.
 */
using System.Linq;
using SecPlayerPrefs;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
    /// <summary>
    /// Serializable payload for the SecureDataManager round trip; the Cyrillic Name checks that
    /// non-ASCII text survives.
    /// </summary>
    public class Stats { public int Best; public string Name; }

    [Fact]
    public void TriangulatorCutsSimplePolygonsOfEitherWinding()
    {
        Vector2[] sq = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
        Vector2[] l = { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1), new Vector2(1, 1), new Vector2(1, 2), new Vector2(0, 2) };
        // Each winding order has its own expected index triples, so both are pinned. Four vertices
        // give two triangles and six give four.
        Assert.Equal(new[] { 3, 2, 1, 1, 0, 3 }, new Triangulator(sq).Triangulate());
        Assert.Equal(new[] { 0, 1, 2, 2, 3, 0 }, new Triangulator(sq.Reverse().ToArray()).Triangulate());
        Assert.Equal(new[] { 0, 5, 3, 3, 2, 0, 5, 4, 3, 2, 1, 0 }, new Triangulator(l).Triangulate());
        Assert.Equal(new[] { 5, 0, 2, 2, 3, 5, 0, 1, 2, 3, 4, 5 }, new Triangulator(l.Reverse().ToArray()).Triangulate());
        // Two points cannot form a triangle, so the result is empty.
        Assert.Empty(new Triangulator(sq.Take(2).ToArray()).Triangulate());
    }

    [Fact]
    public void SecureDataManagerLoadsWhatAnotherSaved()
    {
        new SecureDataManager<Stats>("st").Save(new Stats { Best = 7, Name = "Ёж" });
        Restart();
        Stats s = new SecureDataManager<Stats>("st").Get();
        Assert.Equal(7, s.Best);
        Assert.Equal("Ёж", s.Name);
        Assert.Equal(0, new SecureDataManager<Stats>("none").Get().Best);
    }

    [Fact]
    public void LightMeshStopsAtObstaclesAndEcoFollowsTheNearest()
    {
        FieldOfView f = null, e = null;
        Shadow s = null;
        Engine.Build(() =>
        {
            GameObject wall = new GameObject("Wall", typeof(BoxCollider));
            // Layer 8 matches obstacleMask 1 << 8; the Off mask box stays on the default layer and
            // must not cut the light.
            wall.layer = 8;
            wall.tag = "Obstacle";
            wall.transform.position = new Vector3(0, 0, 5.5f);
            wall.GetComponent<BoxCollider>().size = new Vector3(2, 1, 1);
            new GameObject("Off mask", typeof(BoxCollider)).transform.position = new Vector3(-2, 0, 3);
            f = new GameObject("Light", typeof(MeshFilter), typeof(FieldOfView)).GetComponent<FieldOfView>();
            f.viewMeshFilter = f.GetComponent<MeshFilter>();
            f.viewRadius = 10; f.viewAngle = 90; f.meshResolution = 1; f.edgeResolveIterations = 6; f.edgeDstThreshold = 0.5f; f.obstacleMask = 1 << 8;
            s = new GameObject("Shadow", typeof(MeshFilter), typeof(Shadow)).GetComponent<Shadow>();
            e = new GameObject("Far light", typeof(MeshFilter), typeof(FieldOfView)).GetComponent<FieldOfView>();
            e.viewMeshFilter = e.GetComponent<MeshFilter>();
            e.viewRadius = 10; e.viewAngle = 90; e.meshResolution = 0.5f; e.StartWihEco = true;
            e.transform.position = new Vector3(0, 0, -3.5f);
        });
        Engine.Frame();
        Vector3[] v = f.viewMeshFilter.mesh.vertices;
        Assert.Equal(96, v.Length);
        Assert.Equal(Vector3.zero, v[0]);
        // The 2-wide wall centred at z 5.5 has its near face at z 5. Here 25 hits land inside that
        // face, and edge resolving adds two points at its corners. No vertex goes past the 10 view
        // radius.
        Assert.Equal(25, v.Count(p => p.z == 5 && Mathf.Abs(p.x) < 1));
        Assert.True(v.Count(p => p.z == 5 && Mathf.Abs(p.x) > 0.99f) == 2 && v.All(p => p.magnitude < 10.001f));
        Vector3[] sv = s.GetComponent<MeshFilter>().mesh.vertices;
        // Shadow vertices 4 and 9 to 11 and the shadow's two triangles are pinned for the wall
        // seen from the origin.
        Assert.Equal(new[] { new Vector3(7, 0, 7), new Vector3(1, 0, 5), new Vector3(-1, 0, 5), Vector3.zero }, new[] { sv[4], sv[9], sv[10], sv[11] });
        Assert.Equal(new[] { 0, 2, 1, 1, 2, 3 }, s.GetComponent<MeshFilter>().mesh.triangles);
        Assert.Equal(0.5f, e.meshResolution);
        f.EcoMode();
        Engine.Frame();
        // With the light at the origin, EcoMode lifts the resolution from 1 to 2.25. Moving the
        // light and shadow 2 closer lifts it to 3.25 and shifts shadow vertex 4 by 2 in z.
        Assert.Equal(2.25f, f.meshResolution);
        f.transform.position = s.transform.position = new Vector3(0, 0, 2);
        Engine.Frame();
        Assert.Equal(3.25f, f.meshResolution);
        Assert.Equal(new Vector3(7, 0, 9), s.GetComponent<MeshFilter>().mesh.vertices[4]);
        f.viewRadius = 12;
        f.transform.position = new Vector3(0, 0, -20);
        Engine.Frame();
        // With the wall out of range, the resolution drops back to 0.5.
        Assert.Equal(0.5f, f.meshResolution);
    }

    [Fact]
    public void TutorialLeadsToKeyThenExitAndTogglesItsTips()
    {
        Start();
        Play("wait 5", "click Menu Play LevelSelect", "wait 3", "click LevelSelect LoadLevel 1", "wait 1", "touch 360 418", "wait 5");
        Transform light = GameObject.Find("TutorialLight").transform, loop = GameObject.Find("TutorialLight1").transform;
        TextMesh text = Find<TextMesh>("FloorText");
        Player player = Find<Player>("Player");
        GameObject info = Find<GameManager>("GameManager").Info, page = Scenes.Find("TutorialPage");
        float back = 9;
        // Tracks the lowest z the looping light reaches over 150 frames. Before the tap it dips
        // below 2.5, and after it stays above 3.1.
        for (int i = 0; i < 150; i++, Engine.Frame()) back = System.Math.Min(back, loop.position.z);
        Assert.InRange(light.position.z, -0.6f, -0.45f);
        Assert.True(back < 2.5f && text.text == "KEY");
        Play("touch 360 640", "wait 3");
        back = 9;
        for (int i = 0; i < 150; i++, Engine.Frame()) back = System.Math.Min(back, loop.position.z);
        Assert.True(back > 3.1f && light.position.z > 3.1f && text.text == "EXIT");
        Assert.Equal(0.63f, text.GetComponent<Renderer>().material.color.a, 2);
        Play("touch 637 862", "wait 2.5");
        Assert.True(text.GetComponent<Instructions>().fromColor <= 0 && page.activeSelf && !player.enabled);
        // The page is still shown 0.4 seconds after SwitchI. By 0.6 seconds it is hidden and the
        // player is enabled again.
        Play("release", "click Info SwitchI", "wait 0.4");
        Assert.True(page.activeSelf && !player.enabled);
        Play("wait 0.2");
        Assert.True(!page.activeSelf && player.enabled);
        TutorialZone z = info.GetComponent<TutorialZone>();
        // Info is switched off and on around each level change so that its enable logic rewrites
        // the tip; the five texts are joined with |.
        System.Func<string> tips = () => string.Join("|", Enumerable.Range(0, 5).Select(i =>
        {
            info.SetActive(false);
            z.TutorialForLevel = (TutorialZone.Level)i;
            info.SetActive(true);
            return z.t.text;
        }));
        Assert.Matches("^Touch.*enemies.*obstacles.*skip.*difficulty", tips().Replace("\n", " "));
        Assert.NotEqual("ru", z.t.font?.name);
        // Seven fails make the tip mention skipping and show the skip image.
        GameManager.fails = 7;
        info.SetActive(false);
        info.SetActive(true);
        Assert.True(z.t.text.Contains("skip") && z.SkipIm.enabled);
        Restart();
        // A Russian start must switch both the tip texts and the font to the one named ru.
        Start(SystemLanguage.Russian);
        Play("wait 5", "click Menu Play LevelSelect", "wait 3", "click LevelSelect LoadLevel 1", "wait 1");
        info = Find<GameManager>("GameManager").Info;
        z = info.GetComponent<TutorialZone>();
        Assert.Matches("^Нажмите.*враги.*укрытиями.*пропустить.*сложность", tips().Replace("\n", " "));
        Assert.Equal("ru", z.t.font.name);
    }
}
