// What the Lobby scene's views hold beyond a plain prefab: the lists their code indexes and the named children
// their code looks up (UtilFind, Transform.Find), as the scene and its prefabs would give them. Counts follow the
// tables (Resources/Table): 10 stages, 7 daily rewards, 8 emoticons, 5 ranking rewards, Multi ids 1, 2, 3, 100,
// 4 boxes, 4 gold products, 4 item qualities, 4 package items.
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Start
{
    public static class SceneSetup
    {
        public static void View(UIView view)
        {
            switch (view)
            {
                case UIProfile v: // UIProfile.cs:114-131 EquipSlots[i] per item slot (4 types); :170-171 record "Desc", "Value"
                    Scenes.FillList(v, "EquipSlots", 4);
                    Texts(v.RecordItemPrefab, "Desc", "Value");
                    v.RecordItemPrefab.SetActive(false);
                    break;
                case UIOption v: // UIOption.cs:53-60 turns one spin toggle on; the other goes off through their group
                    Group(v.gameObject, v.spinTouch, v.spinGyro);
                    break;
                case UIEventDaily v: // UIEventDaily.cs:23-34 one item per day of the daily table
                    Scenes.FillList(v, "items", 7);
                    break;
                case UIEventDayMulti v: // UIEventDayMulti.cs:148-154, 210-216 ranking rows by name; :70-74 reward rows
                    foreach (var row in new[] { Get<GameObject>(v, "m_AllItemPrefab"), Get<GameObject>(v, "m_Me") })
                    {
                        Texts(row, "Ranking", "Level", "Name", "Score", "Date");
                        Images(row, "UserImage", "Flag");
                    }
                    Get<GameObject>(v, "m_AllItemPrefab").SetActive(false); // a template the pool copies
                    Scenes.FillList(v, "m_Rewards", 5);
                    // the scene's one controller (AppManager's), not a copy of its own
                    Scenes.Set(v, "eventDayMultiRankingController",
                        v.transform.root.Find("Managers/EventDayMultiRankingController").GetComponent<EventDayMultiRankingController>());
                    break;
                case UIMultiRooms v: // UIMultiRooms.cs:49 scrolls the scroll view's own controller; FancyScrollView copies
                    // cellBase, which carries the room cell (UIMultiRoomCell.cs)
                    var rooms = Get<UIMultiRoomScrollView>(v, "m_ScrollView");
                    Scenes.Set(v, "m_ScrollPositionController", Get<ScrollPositionController>(rooms, "m_ScrollPositionController"));
                    Get<GameObject>(rooms, "cellBase").AddComponent<UIMultiRoomCell>();
                    break;
                case UIStageList v: // UIStageList.cs:26-35, 362-445 one item per stage (stageNum), stages[Count - 1]; UIStageItem.cs:39-49 stars[0..2]
                    var stages = Scenes.FillList(v, "stages", 10, v.scrollParent.gameObject);
                    for (int i = 0; i < stages.Count; i++)
                    {
                        var stage = (UIStageItem)stages[i];
                        stage.stageNum = i + 1;
                        stage.num.text = stage.stageNum.ToString();
                        Scenes.FillList(stage, "stars", 3);
                    }
                    break;
                case UIShop v: // UIShop.cs:61-85, 203-265 boxes[i]/goldItems[i] per shop box and gold product;
                    // UIEventDaySale.cs:62-72 saleItems[i] per day-sale slot (4); hot deal and day sale start hidden,
                    // UIShop.cs:160, 269-271 show them when their events are on
                    Scenes.FillList(v, "boxes", 4);
                    Scenes.FillList(v, "goldItems", 4);
                    Scenes.FillList(v.daySale, "saleItems", 4);
                    v.daySale.gameObject.SetActive(false);
                    v.hotDeal.gameObject.SetActive(false);
                    break;
                case UIShopPackage v: // UIShopPackage.cs:41-43 items[i] per package item (PackageTable.GetItems: 4)
                    Scenes.FillList(v, "items", 4);
                    break;
                case UIEquip v: // UIEquip.cs:55-78 Toggles[0..4], :84 "Title"; :152-180 pool items carry UIEquipItem, Button
                    Tabs(v, 5);
                    ItemPrefab(v.m_ItemPrefab);
                    Scenes.FillList(v, "completeNotices", 4); // UIEquip.cs:392-420 completeNotices[0..3]
                    break;
                case UIEquipInGame v: // UIEquipInGame.cs:43-62 Toggles[0..3], :67 "Title"; :147-161 pool items as UIEquip's
                    Tabs(v, 4);
                    ItemPrefab(v.m_ItemPrefab);
                    break;
                case UIBoxOpen v: // UIBox.cs:389 result items carry UIBoxOpenResultItem; quality lists indexed by quality
                    foreach (var list in new[] { "qualityBacks", "qualityFronts", "qualityTexts" })
                        Scenes.FillList(v.showItem, list, 4); // UIBoxOpenShowItem.cs:26-28 qualityFronts[i] for each back
                    v.resultPrefab.SetActive(false); // a template the pool copies
                    var result = v.resultPrefab.AddComponent<UIBoxOpenResultItem>();
                    Scenes.FillList(result, "qualityBacks", 4);
                    Scenes.FillList(result, "qualityTexts", 4);
                    break;
                case UISingleStagePlay v:
                    ScoreFrames(v.score);
                    Scenes.FillList(v.goal, "goals", 3); // UIPlayStageGoal.cs:101-127, 163-165 goals[0..2]
                    break;
                case UISingleStageResult v:
                    Scenes.FillList(v.stageGoal, "goals", 3);
                    break;
                case UISinglePin100Play v:
                    ScoreFrames(v.score);
                    Scenes.FillList(v.goal, "goals", 3); // UISinglePin100PlayGoal.cs:147-149 goals[0..2]
                    break;
                case UISinglePin100Result v: // UISinglePin100Result.cs:118-157 rewards[i] per table reward (3)
                    Scenes.FillList(v, "rewards", 3);
                    Scenes.FillList(v.goal, "goals", 3);
                    break;
                case UITwoPlayerPlay v:
                    MultiScoreFrames(v.score);
                    Texts(v.toastTop, "Message"); // UITwoPlayerPlay.cs:128
                    break;
                case UIMultiPlay v:
                    MultiScoreFrames(v.score);
                    Texts(v.toastTop, "Message"); // UIMultiPlay.cs:144
                    Texts(v.toastWarningOpponetTurn, "Message"); // UIMultiPlay.cs:158
                    Scenes.FillList(v.emoticon, "deckItems", 8); // UIMultiEmoticon.cs:36-46 deckItems[i] per emoticon
                    v.emoticon.me.root.SetActive(false); // UIMultiEmoticon.cs:98-137 shows them when one is sent
                    v.emoticon.opponet.root.SetActive(false);
                    break;
                case UIMultiStart v: // UIMultiStart.cs:94-104 shows the title whose multiId is the room's
                    var titles = Scenes.FillList(v, "titles", 4);
                    int[] multiIds = { 1, 2, 3, 100 };
                    for (int i = 0; i < titles.Count; i++)
                        ((UIMultiStart.UITitle)titles[i]).multiId = multiIds[i];
                    break;
            }
            // UIEquipItem.cs:43-78: qualties[quality].items / ownPieceGauage, wherever the item card is used (the
            // equip pool prefabs, the equip and day-sale message boxes, the shop's day sale and hot deal)
            foreach (var item in view.GetComponentsInChildren<UIEquipItem>(true))
            {
                foreach (UIEquipItem.Quality quality in Scenes.FillList(item, "qualties", 4))
                    Scenes.FillList(quality, "items", 1, item.gameObject);
            }
        }

        /// <summary>UIViewManager.Common: UICommon.cs:169-196 Bagger and PerfectGame show the strike count.</summary>
        public static void Common(UICommon common)
        {
            Texts(common.Bagger, "StrikeCount");
            Texts(common.PerfectGame, "StrikeCount");
        }

        /// <summary>UIViewManager.Top: the gold and exp particles report their arrival to the bar (UITop.cs:342-375,
        /// ParticleMoveTarget2.cs:33), which then counts up.</summary>
        public static void Top(UITop top)
        {
            top.expMoveEffect.onCollisionEnter.AddListener(top.OnExpMoveCollisionEnter);
            top.goldMoveEffect.onCollisionEnter.AddListener(top.OnGoldMoveCollisionEnter);
        }

        /// <summary>The frame prefabs of a score bar (UISinglePlayScore.cs:31-55, UIMultiPlayScore.cs:103-131).</summary>
        static void ScoreFrames(object score)
        {
            Frame(Get<GameObject>(score, "m_FirstFramePrefab"), 2);
            Frame(Get<GameObject>(score, "m_LastFramePrefab"), 3);
        }

        static void MultiScoreFrames(UIMultiPlayScore score)
        {
            ScoreFrames(Get<object>(score, "m_Me"));
            ScoreFrames(Get<object>(score, "m_Opponet"));
        }

        static void Frame(GameObject frame, int details)
        {
            frame.SetActive(false); // a template the score bar copies
            Scenes.Child(frame, "PlayNotice");
            Texts(frame, "FrameNum", "TotalScore");
            for (int i = 1; i <= details; i++)
                Texts(frame, "DetailScore" + i);
        }

        /// <summary>An inventory card as the pool copies it.</summary>
        static void ItemPrefab(GameObject prefab)
        {
            prefab.SetActive(false); // a template the pool copies
            prefab.AddComponent<UIEquipItem>();
            prefab.AddComponent<Button>();
        }

        /// <summary>Category tabs, each with its "Title" text, in one group (OnToggleChanged(false) and
        /// ChangeFont(false) come from the group turning the old tab off).</summary>
        static void Tabs(UIView view, int count)
        {
            var toggles = new Toggle[count];
            Scenes.FillList(view, "Toggles", count).CopyTo(toggles, 0);
            foreach (var toggle in toggles)
                Texts(toggle.gameObject, "Title");
            Group(view.gameObject, toggles);
        }

        static void Group(GameObject owner, params Toggle[] toggles)
        {
            var group = Scenes.Add<ToggleGroup>(owner);
            foreach (var toggle in toggles)
                toggle.group = group;
        }

        static void Texts(GameObject parent, params string[] names)
        {
            foreach (var name in names)
                Scenes.Add<Text>(parent, name);
        }

        static void Images(GameObject parent, params string[] names)
        {
            foreach (var name in names)
                Scenes.Add<Image>(parent, name);
        }

        static T Get<T>(object target, string field)
        {
            return (T)Scenes.FindField(target, field).GetValue(target);
        }
    }
}
