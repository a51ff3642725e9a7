/*
 * Sends Firebase Analytics screen names, user properties and events through static one-line
 * helpers. Numeric ids are zero-padded inside the property values and event names, so values sort
 * and group by name. Gold is rounded down into fixed buckets before it is stored, which keeps the
 * number of distinct property values small. Each multiplayer or bot outcome logs two events: one
 * whose name carries the match id and result, then a shared result event with the scores as a
 * parameter.
 */
using Firebase.Analytics;

public class UtilAnalytics {
	public static void ScreenName(string screenName, string screenClass = "") {
		FirebaseAnalytics.SetCurrentScreen(screenName, screenClass);
	}

	public static void UserPropertyLevel(int level) {
		// "{0:000}" pads to at least three digits: level 7 becomes "007", while 1234 stays "1234".
		FirebaseAnalytics.SetUserProperty("user_level", string.Format("{0:000}", level));
	}
	public static void UserPropertyStage(int stageNum) {
		FirebaseAnalytics.SetUserProperty("user_playstage", string.Format("{0:000}", stageNum));
	}
	public static void UserPropertySpinType(Option.SpinType spinType) {
		FirebaseAnalytics.SetUserProperty("user_spintype", spinType.ToString());
	}
	public static void UserPropertyGold(long gold) {
		// The checks run from the top down, and the first threshold the amount reaches becomes the
		// bucket. For example, 23456 gives 20000, stored as "020000"; 250000 gives "100000".
		// Anything below 500, negatives included, leaves goldSum at 0 and is stored as "000000".
		long goldSum = 0L;
		if(gold >= 100000L) goldSum = 100000L;
		else if(gold >= 50000L) goldSum = 50000L;
		else if(gold >= 40000L) goldSum = 40000L;
		else if(gold >= 30000L) goldSum = 30000L;
		else if(gold >= 20000L) goldSum = 20000L;
		else if(gold >= 10000L) goldSum = 10000L;
		else if(gold >= 9000L) goldSum = 9000L;
		else if(gold >= 8000L) goldSum = 8000L;
		else if(gold >= 7000L) goldSum = 7000L;
		else if(gold >= 6000L) goldSum = 6000L;
		else if(gold >= 5000L) goldSum = 5000L;
		else if(gold >= 4000L) goldSum = 4000L;
		else if(gold >= 3000L) goldSum = 3000L;
		else if(gold >= 2000L) goldSum = 2000L;
		else if(gold >= 1000L) goldSum = 1000L;
		else if(gold >= 500L) goldSum = 500L;
		FirebaseAnalytics.SetUserProperty("user_gold", string.Format("{0:000000}", goldSum));
	}

	public static void TutorialBegin() {
		FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventTutorialBegin);
	}
	public static void TutorialComplete() {
		FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventTutorialComplete);
	}

	public static void LevelUp(int level) {
		Parameter[] LevelUpParameters = {
			new Parameter(FirebaseAnalytics.ParameterLevel, (long)level)
		};
		FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLevelUp, LevelUpParameters);
	}

	public static void StageStart(int stageNum) {
		// Stage 12 logs "stage_012_start"; the stage number is part of the event name, not a
		// parameter.
		FirebaseAnalytics.LogEvent("stage_" + string.Format("{0:000}", stageNum) + "_start");
	}
	public static void StageComplete(int stageNum, int star) {
		// The star count is padded to two digits, so stage 12 with 3 stars logs
		// "stage_012_03_complete".
		FirebaseAnalytics.LogEvent("stage_" + string.Format("{0:000}", stageNum) + "_" + string.Format("{0:00}", star) + "_complete");
	}
	public static void StageFail(int stageNum) {
		FirebaseAnalytics.LogEvent("stage_" + string.Format("{0:000}", stageNum) + "_fail");
	}

	public static void MultiStart(int multiId) {
		FirebaseAnalytics.LogEvent("multi_" + string.Format("{0:000}", multiId) + "_start");
	}
	public static void MultiWin(int multiId, int meScore, int opponetScore) {
		FirebaseAnalytics.LogEvent("multi_" + string.Format("{0:000}", multiId) + "_win");
		// The outcome-specific event comes first, then MultiResult logs the shared "multi_result"
		// event carrying the scores.
		MultiResult(multiId, meScore, opponetScore);
	}
	public static void MultiLose(int multiId, int meScore, int opponetScore) {
		FirebaseAnalytics.LogEvent("multi_" + string.Format("{0:000}", multiId) + "_lose");
		MultiResult(multiId, meScore, opponetScore);
	}
	public static void MultiDraw(int multiId, int meScore, int opponetScore) {
		FirebaseAnalytics.LogEvent("multi_" + string.Format("{0:000}", multiId) + "_draw");
		MultiResult(multiId, meScore, opponetScore);
	}
	static void MultiResult(int multiId, int meScore, int opponetScore) {
		// The parameter packs the padded id and both scores into one string: id 5, scores 10 and 7
		// give "005:10-7".
		Parameter[] parameters = {
			new Parameter("score_me_opponet", string.Format("{0:000}", multiId) + ":" + meScore.ToString() + "-" + opponetScore.ToString())
		};
		FirebaseAnalytics.LogEvent("multi_result", parameters);
	}

	public static void BotStart(int multiId) {
		FirebaseAnalytics.LogEvent("bot_" + string.Format("{0:000}", multiId) + "_start");
	}
	public static void BotWin(int multiId, int meScore, int opponetScore) {
		FirebaseAnalytics.LogEvent("bot_" + string.Format("{0:000}", multiId) + "_win");
		// This mirrors the multiplayer helpers, but under the "bot_" prefix and the "bot_result"
		// event.
		BotResult(multiId, meScore, opponetScore);
	}
	public static void BotLose(int multiId, int meScore, int opponetScore) {
		FirebaseAnalytics.LogEvent("bot_" + string.Format("{0:000}", multiId) + "_lose");
		BotResult(multiId, meScore, opponetScore);
	}
	public static void BotDraw(int multiId, int meScore, int opponetScore) {
		FirebaseAnalytics.LogEvent("bot_" + string.Format("{0:000}", multiId) + "_draw");
		BotResult(multiId, meScore, opponetScore);
	}
	static void BotResult(int multiId, int meScore, int opponetScore) {
		Parameter[] parameters = {
			new Parameter("score_me_opponet", string.Format("{0:000}", multiId) + ":" + meScore.ToString() + "-" + opponetScore.ToString())
		};
		FirebaseAnalytics.LogEvent("bot_result", parameters);
	}

	public static void Pin100Start() {
		FirebaseAnalytics.LogEvent("100pin_start");
	}
	public static void Pin100Complete() {
		// Completion is logged under the name "100pin_end".
		FirebaseAnalytics.LogEvent("100pin_end");
	}

	public static void TwoPlayerStart() {
		FirebaseAnalytics.LogEvent("two_player_start");
	}
	public static void TwoPlayerComplete() {
		FirebaseAnalytics.LogEvent("two_player_complete");
	}

	public static void RewardVideo(string tag) {
		Parameter[] parameters = {
			new Parameter("tag", tag)
		};
		// The caller's tag is the only parameter, which tells different rewarded-video placements
		// apart.
		FirebaseAnalytics.LogEvent("reward_video", parameters);
	}

	public static void AppStartByPush() {
		FirebaseAnalytics.LogEvent("appstart_bypush");
	}

	public static void UseGold(string itemId) {
		Parameter[] parameters = {
			new Parameter(FirebaseAnalytics.ParameterItemId, itemId)
		};
		// Gold spending is logged as a "buy" event, with the item id under Firebase's standard
		// item-id parameter.
		FirebaseAnalytics.LogEvent("buy", parameters);
	}
}
