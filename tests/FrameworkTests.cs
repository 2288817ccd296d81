/*
 * Unit tests, run by xUnit on the stub engine with no scene loaded, for many of the game's
 * managers, helpers and UI and scene components. Each test gets a fresh class instance, so the
 * constructor's World.Reset runs before every one. Game time moves only through World.Frames,
 * called with a frame count and mostly a frame length in seconds, so each timed assertion is read
 * against the seconds those calls add up to. Objects are built with new
 * GameObject(...).AddComponent and wired by hand, and they get their messages through those frames
 * or through SendMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Excel2Json;
using UnityEngine;
using Utility;
using Xunit;

/// <summary>The parts that run without the scene.</summary>
public class FrameworkTests
{
    public FrameworkTests()
    {
        // The singletons used below (TimerManager.Instance, EventManager.Instance,
        // AudioManager.Instance and others) and Component.all are static, so each test starts from
        // this reset.
        World.Reset();
    }

    [Fact]
    public void TimerFiresAfterGameTimeForItsCountAndNotOnceRemoved()
    {
        int fired = 0, removed = 0;
        TimerManager.Instance.AddTimer(0.25f, () => fired++, Timer.TimerType.GameTimeUpdate, 2);
        TimerManager.Instance.RemoveTimer(TimerManager.Instance.AddTimer(0.1f, () => removed++, Timer.TimerType.GameTimeUpdate));
        TimerManager.Instance.RemoveTimer(null);
        // With frames of 0.1 s, nothing has fired at 0.2 s and the 0.25 s timer fires at 0.3 s.
        // Ten more frames bring only its second and last firing, since its count is 2. The timer
        // removed at once never fires, and removing null is accepted.
        World.Frames(2, 0.1f);
        Assert.Equal(0, fired);
        World.Frames(1, 0.1f);
        Assert.Equal(1, fired);
        World.Frames(10, 0.1f);
        Assert.Equal(2, fired);
        Assert.Equal(0, removed);
    }

    [Fact]
    public void DispatchPassesArgumentsUntilListenersAreCleaned()
    {
        List<object[]> got = new List<object[]>();
        EventManager.Instance.AddEventListener(EventID.AddHero, args => got.Add(args));
        EventManager.Instance.DispatchEvent(EventID.AddHero, 7UL, "x");
        // DestoryHero has no listener, and the AddHero dispatched after CleanAllListener reaches
        // no one, so exactly one argument array, in dispatch order, is recorded.
        EventManager.Instance.DispatchEvent(EventID.DestoryHero, 1UL);
        EventManager.Instance.CleanAllListener();
        EventManager.Instance.DispatchEvent(EventID.AddHero, 8UL);
        Assert.Equal(new object[] { 7UL, "x" }, Assert.Single(got));
    }

    [Fact]
    public void ConfigRowsComeFromTheShippedTable()
    {
        bool ready = false;
        ConfigDataManager.Instance.Init(() => ready = true);
        // Init must call back before it returns, since no frame runs before this check; rows are
        // then fetched by id.
        Assert.True(ready);
        LevelAttributeConfig gold = ConfigDataManager.Instance.GetConfigData<LevelAttributeConfig>(4);
        Assert.Equal(("黄金级", 5, 10, 1), (gold.name, gold.heroCount, gold.levelup, gold.effectPrestige));
        Assert.Equal(new[] { 1, 2, 4 }, gold.rareGetPrestige);
        Assert.Equal(2, gold.color.Length);
        LevelAttributeConfig top = ConfigDataManager.Instance.GetConfigData<LevelAttributeConfig>(10);
        Assert.Equal(("传说级", 8, 0, 3), (top.name, top.heroCount, top.levelup, top.effectPrestige));
    }

    [Fact]
    public void GameConfigReadsTheShippedFile()
    {
        bool loaded = false;
        // isOnline is set true first so that LoadConfig turning it false can be seen. One frame
        // runs before the callback is checked.
        GameConfigManager.Instance.isOnline = true;
        GameConfigManager.Instance.LoadConfig(() => loaded = true);
        World.Frames(1);
        Assert.True(loaded);
        Assert.False(GameConfigManager.Instance.isOnline);
    }

    [Serializable]
    public class Chunk : SerializeTool.ISerialize
    {
        public string title;
        /// <summary>
        /// [NonSerialized] keeps info and groups out of Ser.Fields and so out of the stub
        /// JsonUtility. The round-trip test below checks that JsonTool still brings them back by
        /// their SerializeTool marks.
        /// </summary>
        [NonSerialized, SerializeTool.SerializeOneField]
        public EditorChunkInfo info;
        [NonSerialized, SerializeTool.SerializeListField]
        public List<ChunkConnectDotGroup> groups = new List<ChunkConnectDotGroup>();
        [SerializeField]
        List<SerializeTool.SerializeFieldInfo> fields = new List<SerializeTool.SerializeFieldInfo>();
        public List<SerializeTool.SerializeFieldInfo> serializeFieldInfo { get { return fields; } set { fields = value; } }
        public void Serialize()
        {
        }
        public void Deserialization()
        {
        }
    }

    [Fact]
    public void JsonToolRestoresOneFieldAndListChildren()
    {
        Chunk chunk = new Chunk { title = "root", info = new EditorChunkInfo { editorName = "node", editorId = 3 } };
        chunk.groups.Add(new ChunkConnectDotGroup { groupId = 1, childNode = new List<int> { 4, 5 } });
        chunk.groups.Add(new ChunkConnectDotGroup { groupId = 2 });
        Chunk back = JsonTool.Instance.DeserializeToObject<Chunk>(JsonTool.Instance.SerializeToJson(chunk));
        Assert.Equal("root", back.title);
        Assert.Equal(("node", 3), (back.info.editorName, back.info.editorId));
        Assert.Equal(new[] { 1, 2 }, back.groups.Select(g => g.groupId));
        Assert.Equal(new[] { 4, 5 }, back.groups[0].childNode);
    }

    static AudioManager Audio()
    {
        AudionSettingConfig config = ScriptableObject.CreateInstance<AudionSettingConfig>();
        // Clip length is samples over frequency: hit and bgm last 22050 / 44100 = 0.5 s, and late
        // lasts 44100 / 44100 = 1 s after its 0.25 s delay.
        List<AudionSettingConfig.AudionConfig> configs = new List<AudionSettingConfig.AudionConfig>
        {
            new AudionSettingConfig.AudionConfig { audionName = "hit", audionClip = AudioClip.Create("sfx_hit", 22050, 1, 44100, false) },
            new AudionSettingConfig.AudionConfig { audionName = "late", delayTime = 0.25f, audionClip = AudioClip.Create("sfx_late", 44100, 1, 44100, false) },
            new AudionSettingConfig.AudionConfig { audionName = "bgm", isLoop = true, audionClip = AudioClip.Create("music_main", 22050, 1, 44100, false) }
        };
        // configs is a non-public instance field, so the list is set by reflection after creation.
        typeof(AudionSettingConfig).GetField("configs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(config, configs);
        AudioManager.Instance.AddAudionSettingConfig(config);
        return AudioManager.Instance;
    }

    [Fact]
    public void AudioPlaysOverridesDelaysEndsStopsAndSetsVolume()
    {
        AudioManager audio = Audio();
        int ended = 0;
        AudionPlayElement bgm = audio.PlayBGM("bgm");
        AudionPlayElement hit = audio.PlayAudion("hit");
        hit.AddCallBack(() => ended++);
        Assert.True(hit.isPlay && hit.source.isPlaying);
        // Passing true gives back the element already playing that name, while a plain call starts
        // a second one.
        Assert.Same(hit, audio.PlayAudion("hit", true));
        Assert.NotSame(hit, audio.PlayAudion("hit"));
        AudionPlayElement late = audio.PlayAudion("late");
        audio.SetVolume(0.5f);
        Assert.Equal(0.5f, hit.source.volume);
        // late is still inside its 0.25 s delay here; three frames of 0.1 s (0.3 s) start it.
        Assert.False(late.source.isPlaying);
        World.Frames(3, 0.1f);
        Assert.True(late.source.isPlaying);
        // A second callback goes onto hit, yet ended must be 1 once hit has played out, so only
        // one of the two may run.
        hit.AddCallBack(() => ended++);
        World.Frames(4, 0.1f);
        Assert.Equal(1, ended);
        // The stub AudioSource never stops by itself, so hit's source being off at 0.7 s shows
        // that AudioManager stops it after its 0.5 s clip.
        Assert.False(hit.isPlay || hit.source.isPlaying);
        audio.StopAudion("late");
        Assert.False(late.isPlay || late.source.isPlaying);
        Assert.False(audio.PlayAudion("none").isPlay);
        Assert.True(bgm.isPlay && bgm.source.isPlaying);
        audio.StopBgm();
        Assert.False(bgm.isPlay || bgm.source.isPlaying);
        AudioSource music = audio.PlayBGM("bgm").source;
        audio.CloseAllAudio();
        // CloseAllAudio must stop the music and destroy its source, which the stub's == then
        // reports as null.
        Assert.False(music.isPlaying);
        Assert.True(music == null);
    }

    [Fact]
    public void DebugOverlayKeepsTheLastTenLines()
    {
        AndDebug overlay = new GameObject("AndDebug").AddComponent<AndDebug>();
        overlay.label = new GameObject("label").AddComponent<UILabel>();
        for (int i = 0; i < 11; i++)
        {
            AndDebug.Log("line" + i);
        }
        Debug.Log("last");
        // Eleven overlay lines plus one Debug.Log make twelve, and only the last ten stay, so
        // line0 and line1 fall off. The stub Debug.Log reaches the overlay only through
        // Application.logMessageReceived; its text ends as "last: Log", while AndDebug.Log lines
        // appear unchanged.
        string[] lines = overlay.label.text.TrimEnd('\n').Split('\n');
        Assert.Equal(10, lines.Length);
        Assert.Equal("line2", lines[0]);
        Assert.Equal("last: Log", lines[9]);
    }

    [Fact]
    public void CoroutineNodoStepsEachRoutineAndDropsFinishedOnes()
    {
        int steps = 0;
        IEnumerable<int> Routine(int count)
        {
            for (int i = 0; i < count; i++)
            {
                steps++;
                yield return i;
            }
        }
        CoroutineNodo node = new CoroutineNodo();
        node.enumerators.Add(Routine(1).GetEnumerator());
        node.enumerators.Add(Routine(3).GetEnumerator());
        // Each Update steps every enumerator once and drops one that has nothing left. The first
        // Update counts 2 steps, the second drops Routine(1) and counts a third step, the third
        // takes Routine(3)'s last step, and the fourth drops it.
        node.Update();
        node.Update();
        Assert.Equal(3, steps);
        Assert.Single(node.enumerators);
        node.Update();
        node.Update();
        Assert.Empty(node.enumerators);
    }

    [Fact]
    public void BackdropStacksPanelsAndClosesTheTopOne()
    {
        BackgroundPanel backdrop = new GameObject("backdrop").AddComponent<BackgroundPanel>();
        backdrop.uipanel = backdrop.gameObject.AddComponent<UIPanel>();
        UIPanelDecorator lower = new GameObject("lower").AddComponent<UIPanelDecorator>();
        UIPanelDecorator upper = new GameObject("upper").AddComponent<UIPanelDecorator>();
        lower.depth = 10;
        upper.depth = 20;
        lower.backgroundPanel = upper.backgroundPanel = backdrop;
        lower.SetActive(true);
        upper.SetActive(true);
        // The backdrop sits one below the top shown panel: 19 under upper's 20, then 9 under
        // lower's 10 once ClickObjcet has closed upper. It hides when no panel is left, including
        // after upper is shown and hidden again.
        Assert.Equal(19, backdrop.uipanel.depth);
        backdrop.ClickObjcet();
        Assert.False(upper.gameObject.activeSelf);
        Assert.True(lower.gameObject.activeSelf && backdrop.gameObject.activeSelf);
        Assert.Equal(9, backdrop.uipanel.depth);
        lower.SetActive(false);
        Assert.False(backdrop.gameObject.activeSelf);
        upper.SetActive(true);
        upper.SetActive(false);
        Assert.False(backdrop.gameObject.activeSelf);
    }

    [Fact]
    public void TimeStringCountsYearsMonthsAndDays()
    {
        // Both expectations fit a 360-day year of 30-day months, with month and day counted from
        // 1. For 400, 40 days are left after one year, so the month is 40 / 30 + 1 = 2 and the day
        // 40 % 30 + 1 = 11. For 359, there are 0 years, month 12 and day 30.
        Assert.Equal("1年 2月 11日", GlobleHelper.ToTimeString(400));
        Assert.Equal("0年 12月 30日", GlobleHelper.ToTimeString(359));
    }

    [Fact]
    public void TriangulatedPolygonCoversExactlyTheShape()
    {
        // The shape is an L: a 4 by 4 square, area 16, with its 2 by 2 top-left corner cut away,
        // leaving 12. The point (1, 3) lies in the cut.
        Vector2[] shape = { new Vector2(0, 0), new Vector2(4, 0), new Vector2(4, 4), new Vector2(2, 4), new Vector2(2, 2), new Vector2(0, 2) };
        PolygonDrawer drawer = new GameObject("polygon").AddComponent<PolygonDrawer>();
        drawer.vertices = shape.Select(p =>
        {
            Transform vertex = new GameObject("v").transform;
            vertex.SetParent(drawer.transform);
            vertex.localPosition = p.ToVec3();
            return vertex;
        }).ToArray();
        drawer.Draw();
        Mesh first = drawer.GetComponent<MeshFilter>().mesh;
        drawer.Draw();
        // The second Draw must destroy the mesh of the first, which then equals null.
        Assert.True(first == null);
        Mesh mesh = drawer.GetComponent<MeshFilter>().mesh;
        float area = 0;
        for (int i = 0; i < mesh.triangles.Length; i += 3)
        {
            Vector3 a = mesh.vertices[mesh.triangles[i]], b = mesh.vertices[mesh.triangles[i + 1]], c = mesh.vertices[mesh.triangles[i + 2]];
            // Half the absolute cross product is each triangle's area. Every centroid must lie
            // inside the shape, and the areas must add up to 12 within 0.001.
            area += Mathf.Abs((b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y)) / 2;
            Assert.True(MathTool.IsPointInPolygon(((a + b + c) / 3).ToVec2(), shape.ToList()));
        }
        Assert.Equal(12, area, 3);
        Assert.False(MathTool.IsPointInPolygon(new Vector2(1, 3), shape.ToList()));
    }

    [Fact]
    public void GetOrAddComponentKeepsOrAddsAndWalkVisitsEveryChild()
    {
        GameObject root = new GameObject("root");
        UILabel label = root.AddComponent<UILabel>();
        label.enabled = false;
        // The Transform overload returns the disabled label and leaves it off when given no
        // argument, and enables it when given true. The GameObject overload enables it even
        // without an argument.
        Assert.Same(label, root.transform.GetOrAddComponent<UILabel>());
        Assert.False(label.enabled);
        Assert.Same(label, root.transform.GetOrAddComponent<UILabel>(true));
        Assert.True(label.enabled);
        label.enabled = false;
        Assert.Same(label, root.GetOrAddComponent<UILabel>());
        Assert.True(label.enabled);
        Camera camera = root.transform.GetOrAddComponent<Camera>();
        Assert.Same(camera, Assert.Single(root.GetComponents<Camera>()));
        GameObject a = new GameObject("a");
        a.transform.SetParent(root.transform);
        new GameObject("a1").transform.SetParent(a.transform);
        new GameObject("a2").transform.SetParent(a.transform);
        new GameObject("b").transform.SetParent(root.transform);
        List<string> visited = new List<string>();
        root.walk(go => visited.Add(go.name));
        // walk visits a node before its children, and the children in the order they were
        // attached.
        Assert.Equal(new[] { "root", "a", "a1", "a2", "b" }, visited);
    }

    [Fact]
    public void FindShaderRebindsEveryMaterialOfInactiveChildrenToo()
    {
        GameObject model = new GameObject("model");
        model.SetActive(false);
        GameObject part = new GameObject("part");
        part.transform.SetParent(model.transform);
        part.SetActive(false);
        Material material = new Material(Shader.Find("Unlit/Texture"));
        Shader before = material.shader;
        // The null material must be passed over, and part stays inactive while model is activated.
        part.AddComponent<MeshRenderer>().sharedMaterials = new[] { null, material };
        model.AddComponent<FindShader>();
        model.SetActive(true);
        // The stub Shader.Find makes a new Shader on every call, so a different shader with the
        // same name shows that the material was rebound.
        Assert.NotSame(before, material.shader);
        Assert.Equal("Unlit/Texture", material.shader.name);
    }

    [Fact]
    public void SpaceEntityLinksThePointsUnderItsFirstChild()
    {
        SpaceEntity space = new GameObject("space").AddComponent<SpaceEntity>();
        space.points = new List<SpacePoint>();
        GameObject holder = new GameObject("points");
        holder.transform.SetParent(space.transform);
        SpacePoint[] points = { new GameObject("p0").AddComponent<SpacePoint>(), new GameObject("p1").AddComponent<SpacePoint>() };
        foreach (SpacePoint point in points)
        {
            point.transform.SetParent(holder.transform);
        }
        World.Frames(1, 0.1f);
        Assert.Equal(points, space.points);
        Assert.All(points, point => Assert.Same(space, point.parentEntity));
    }

    [Fact]
    public void TechObjShowsItsOwnersProgressLevelColoursAndHead()
    {
        World.Start();
        TechObj tech = Host.SceneBuilder.Fill(new GameObject("tech").AddComponent<TechObj>());
        NpcEntity owner = new NpcEntity(new PowerGroupEntity(), 50, 25);
        owner.eventEntity = new EventEntity(owner, EventState.Training, 12);
        owner.eventEntity.time = 30;
        tech.owner = owner;
        tech.RefreshObj();
        Assert.Equal(0.25f, tech.slider.value);
        Assert.Equal(("25", owner.hp.ToString()), (tech.heroLabel.text, tech.hpLabel.text));
        // Both sides come from ParseColor24, so the float values match exactly.
        Assert.Equal((NGUIText.ParseColor24("FFFFFF", 0), NGUIText.ParseColor24("A8B4C0", 0)), (tech.heroSprite.gradientTop, tech.heroSprite.gradientBottom));
        Assert.True(tech.heroobj.activeSelf);
        Assert.Equal("HeadIcon_m" + owner.mouseid, tech.headicon_mouse.spriteName);
        tech.owner = null;
        tech.RefreshObj();
        Assert.Equal(0f, tech.slider.value);
        Assert.False(tech.heroobj.activeSelf);
    }

    [Fact]
    public void TechDragObjGoesBackWhereItWasWhenDropped()
    {
        GameObject slot = new GameObject("slot"), table = new GameObject("table");
        TechDragObj item = new GameObject("item").AddComponent<TechDragObj>();
        item.transform.SetParent(slot.transform);
        item.transform.localPosition = new Vector3(5, 6, 0);
        // The item must return to slot at (5, 6, 0) even though table is hovered when the drag
        // ends.
        item.gameObject.SendMessage("OnDragStart");
        item.transform.SetParent(table.transform);
        item.transform.localPosition = new Vector3(40, 0, 0);
        UICamera.hoveredObject = table;
        item.gameObject.SendMessage("OnDragEnd");
        // hoveredObject is static, so it is cleared at once.
        UICamera.hoveredObject = null;
        Assert.Same(slot.transform, item.transform.parent);
        Assert.Equal(new Vector3(5, 6, 0), item.transform.localPosition);
    }

    [Fact]
    public void JsonLoaderLogsEveryNameOfEveryList()
    {
        List<string> logged = new List<string>();
        // The list must hold exactly the three names in file order, so nothing else may be logged
        // during the frame.
        Application.logMessageReceived += (text, stack, type) => logged.Add(text);
        JsonLoader loader = new GameObject("loader").AddComponent<JsonLoader>();
        loader.m_textAsset = new TextAsset("{\"heroes\":[{\"name\":\"甲\"},{\"name\":\"乙\"}],\"towns\":[{\"name\":\"丙\"}]}");
        World.Frames(1, 0.1f);
        Assert.Equal(new[] { "甲", "乙", "丙" }, logged);
    }
}
