/*
 * Assembles the game's object tree in code under a root that stays inactive until Program
 * activates it, so no Awake runs before all references are wired. Templates that the game copies
 * sit under an inactive Prefabs object. Each builder sets the references that must be set by hand
 * and then calls Fill, which gives every serialized reference that is still empty a new child
 * named after its field. Because Fill keeps any field that already holds an object, the hand-set
 * values must come before it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Utility;

namespace Host
{
    /// <summary>
    /// Builds in code the objects that the game's scene holds, as the editor would have set them up.
    /// The root comes back inactive; activating it runs the game's Awake calls, GameStartPanel's first.
    /// </summary>
    public static class SceneBuilder
    {
        public static GameObject Build()
        {
            GameObject root = new GameObject("Scene");
            // Components added under an inactive root don't get Awake, so every reference is in
            // place by the time the game first runs.
            root.SetActive(false);
            GameObject prefabs = Child(root, "Prefabs");
            // Prefabs stays inactive after the root is activated, so template components never get
            // Awake or OnEnable.
            prefabs.SetActive(false);

            GameObject start = Child(root, "GameStartPanel");
            GameStartPanel startPanel = start.AddComponent<GameStartPanel>();
            startPanel.mainPanelobj = MainPanelPrefab(prefabs);
            startPanel.rankPanel = Child(start, "RankPanel").AddComponent<RankPanel>();
            // The row template is set before Fill(rankPanel), so rankObj already holds an object
            // and is not replaced by an empty child.
            startPanel.rankPanel.rankObj = Fill(Prefab<RankUIObj>(prefabs, "RankRow")).gameObject;
            Fill(startPanel.rankPanel);
            startPanel.rankPanel.gameObject.SetActive(false);
            Fill(startPanel);
            // messageObj may only exist once Fill(startPanel) above has created it, so this line
            // must follow that call.
            startPanel.messageObj.SetActive(false);
            Child(start, "StartButton").AddComponent<ButtonAudioPlay>().audioName = "click";

            GameObject controler = Child(root, "GameControler");
            GameControler gameControler = controler.AddComponent<GameControler>();
            gameControler.audio = controler.AddComponent<AudioSource>();

            RandomMoveControler coins = Child(root, "RandomMoveControler").AddComponent<RandomMoveControler>();
            coins.obj = Prefab<UISprite>(prefabs, "Coin");
            coins.obj.spriteName = "coin";
            Fill(coins);

            AudioManager audioManager = Child(root, "AudioManager").AddComponent<AudioManager>();
            AudionSettingConfig config = ScriptableObject.CreateInstance<AudionSettingConfig>();
            config.name = "AudionSetting";
            List<AudionSettingConfig.AudionConfig> configs = new List<AudionSettingConfig.AudionConfig>();
            foreach (string clip in new[] { "click", "area_occupy", "area_unlock", "building_bar" })
            {
                // Each clip is mono with 22050 samples at 44100 Hz, so it lasts half a second. The
                // names match the audioName values used here, such as "click".
                configs.Add(new AudionSettingConfig.AudionConfig { audionName = clip, audionClip = AudioClip.Create(clip, 22050, 1, 44100, false) });
            }
            // configs is not public, so it is set through reflection, and the string must match
            // the field's name.
            typeof(AudionSettingConfig).GetField("configs", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(config, configs);
            audioManager.audionSettingConfigs.Add(config);

            Fill(Child(root, "AndDebug").AddComponent<AndDebug>());
            GameObject camera = Child(root, "Camera");
            camera.AddComponent<Camera>();
            camera.AddComponent<CurrMainCamera>();
            Child(root, "TestAudion").AddComponent<TestAudion>();
            return root;
        }

        static GameObject MainPanelPrefab(GameObject prefabs)
        {
            GameObject go = Child(prefabs, "MainPanel");
            MainPanel main = go.AddComponent<MainPanel>();
            main.npcUIObj = HeroCardPrefab(prefabs);
            // These are named fameLabel0 to fameLabel3, one for each of the four fame counters
            // that PowerGroupEntity keeps.
            main.fameLabels = Many<UILabel>(go, "fameLabel", 4);
            main.fameReduceLabels = Many<UILabel>(go, "fameReduceLabel", 4);
            main.fameReducetweens = Many<TweenPosition>(go, "fameReduceTween", 4);

            GuidPanel guid = main.guidPanel = Child(go, "GuidPanel").AddComponent<GuidPanel>();
            // The guides have ids 1 and 2. The second gives 1 as its afterId, and the first gives
            // 0.
            guid.guides = new List<GuideBasic>
            {
                Guide(guid.gameObject, "GuideClickBackground", 1, 0, EventID.ClickTimeRun, "点击背景，推进一天"),
                Guide(guid.gameObject, "GuideSetting", 2, 1, EventID.OpenSettingPanel, "打开设置，调整速度")
            };
            main.settingPanel = Child(go, "SettingPanel").AddComponent<SettingPanel>();
            main.settingPanel.timeSpeedSprites = Many<UISprite>(main.settingPanel.gameObject, "timeSpeedSprite", 4);
            main.choosePanel = Child(go, "ChooseNpcPanel").AddComponent<ChooseNpcPanel>();
            main.choosePanel.objs = new List<ChooseNpcObj>();
            for (int i = 0; i < 3; i++)
            {
                ChooseNpcObj card = Child(main.choosePanel.gameObject, "ChooseNpcObj" + i).AddComponent<ChooseNpcObj>();
                card.stars = Many<UISprite>(card.gameObject, "star", 3);
                main.choosePanel.objs.Add(Fill(card));
            }
            main.scrollEventPanel = Child(go, "SrollEventPanel").AddComponent<SrollEventPanel>();
            main.scrollEventPanel.obj = ScrollCardPrefab(prefabs);
            main.grid = Child(go, "Grid").AddComponent<UIGrid>();
            // Cells are 200 by 120, with at most two per line.
            main.grid.cellWidth = 200;
            main.grid.cellHeight = 120;
            main.grid.maxPerLine = 2;
            main.changeNamePanel = Child(go, "ChangeNamePanel");
            main.input = Child(main.changeNamePanel, "input").AddComponent<UIInput>();
            main.input.value = "佣兵团";
            Fill(main.settingPanel);
            Fill(main.choosePanel);
            // backgroundPanel is skipped and stays unset. The skip list applies only to main's own
            // fields, not to the components Fill creates beneath it.
            Fill(main, "backgroundPanel");
            Child(go, "DestoryNpcUIObj").AddComponent<DestoryNpcUIObj>();
            // gamePassedPanel is created by Fill(main) when unset, so this line must follow it.
            // Because everything here sits under the inactive Prefabs and was never enabled, these
            // calls only change the flags.
            foreach (GameObject hidden in new[] { main.settingPanel.gameObject, main.choosePanel.gameObject, main.gamePassedPanel.gameObject, main.changeNamePanel, go })
            {
                hidden.SetActive(false);
            }
            return go;
        }

        static GameObject HeroCardPrefab(GameObject prefabs)
        {
            NPCUIobj card = Prefab<NPCUIobj>(prefabs, "NPCUIobj");
            GameObject go = card.gameObject;
            go.AddComponent<UIWidget>();
            card.stars = Many<UISprite>(go, "star", 3);
            card.eventobj = Child(go, "eventobj");
            card.eventobj.tag = "NpcEventObj";
            card.eventLabelLabel = Child(card.eventobj, "eventLabelLabel").AddComponent<UILabel>();
            card.eventNameLabel = Child(card.eventobj, "eventNameLabel").AddComponent<UILabel>();
            card.eventDengerLabel = Child(card.eventobj, "eventDengerLabel").AddComponent<UILabel>();
            card.eventSprite = Child(card.eventobj, "eventSprite").AddComponent<UISprite>();
            card.eventHead = Child(go, "eventHead");
            card.headicon_bg_event = Child(card.eventHead, "headicon_bg_event").AddComponent<UISprite>();
            card.headicon_hear_event = Child(card.eventHead, "headicon_hear_event").AddComponent<UISprite>();
            card.headicon_mouse_event = Child(card.eventHead, "headicon_mouse_event").AddComponent<UISprite>();
            Fill(card);
            // Both tweens exist only after Fill(card) creates them. They are hidden so the card
            // starts without them.
            card.levelupTween.gameObject.SetActive(false);
            card.hpdownTween.gameObject.SetActive(false);
            return go;
        }

        static GameObject ScrollCardPrefab(GameObject prefabs)
        {
            ScrollEventObj card = Prefab<ScrollEventObj>(prefabs, "ScrollEventObj");
            card.headobj = Child(card.gameObject, "headobj");
            card.headicon_bg = Child(card.headobj, "headicon_bg").AddComponent<UISprite>();
            card.headicon_hear = Child(card.headobj, "headicon_hear").AddComponent<UISprite>();
            card.headicon_mouse = Child(card.headobj, "headicon_mouse").AddComponent<UISprite>();
            card.hpLabel = Child(card.headobj, "hpLabel").AddComponent<UILabel>();
            // Fill runs after the head parts are set, so it keeps them.
            return Fill(card).gameObject;
        }

        static GuideBasic Guide(GameObject parent, string name, int id, int afterId, EventID endEvent, string text)
        {
            GuideBasic guide = Child(parent, name).AddComponent<GuideBasic>();
            guide.id = id;
            guide.afterId = afterId;
            guide.endEvent = endEvent;
            Child(guide.gameObject, "label").AddComponent<UILabel>().text = text;
            guide.gameObject.SetActive(false);
            return guide;
        }

        static T Prefab<T>(GameObject prefabs, string name) where T : Component
        {
            return Child(prefabs, name).AddComponent<T>();
        }

        static GameObject Child(GameObject parent, string name)
        {
            // Components are added only after the new object is parented. A new GameObject is
            // active and has no parent, so a component added before parenting would Awake at once.
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go;
        }

        static List<T> Many<T>(GameObject parent, string name, int count) where T : Component
        {
            List<T> list = new List<T>();
            for (int i = 0; i < count; i++)
            {
                // The children are named name0 to name(count-1).
                list.Add(Child(parent, name + i).AddComponent<T>());
            }
            return list;
        }

        /// <summary>
        /// Gives each unset GameObject or Component field a child object named after the field, filling
        /// the new components the same way, and makes empty curves linear.
        /// </summary>
        public static T Fill<T>(T component, params string[] skip) where T : Component
        {
            // Walks from the runtime type up to MonoBehaviour, leaving MonoBehaviour out, and
            // takes each level's own fields once. The component's type must derive from
            // MonoBehaviour, and so must every component type Fill creates, except Transform.
            for (Type type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    // Only fields that would be serialized are handled: public or marked
                    // [SerializeField], not marked [HideInInspector], and not named in skip.
                    if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || field.IsDefined(typeof(HideInInspector)) || Array.IndexOf(skip, field.Name) >= 0)
                    {
                        continue;
                    }
                    object value = field.GetValue(component);
                    if (field.FieldType == typeof(AnimationCurve))
                    {
                        // Every curve field gets the line from (0,0) to (1,1), whether or not it
                        // already held a curve.
                        field.SetValue(component, AnimationCurve.Linear(0, 0, 1, 1));
                    }
                    else if (value as UnityEngine.Object == null && field.FieldType == typeof(GameObject))
                    {
                        // For example, a GameObject field named messageObj gets a child named
                        // messageObj.
                        field.SetValue(component, Child(component.gameObject, field.Name));
                    }
                    else if (value as UnityEngine.Object == null && typeof(Component).IsAssignableFrom(field.FieldType))
                    {
                        GameObject child = Child(component.gameObject, field.Name);
                        // A Transform field gets the child's own transform. Any other component
                        // type is added to the child and filled in turn, so nested references are
                        // built depth first.
                        field.SetValue(component, field.FieldType == typeof(Transform) ? child.transform : Fill(child.AddComponent(field.FieldType)));
                    }
                }
            }
            return component;
        }
    }
}
