/*
 * Wraps Google Play Games sign-in, achievements, leaderboards and cloud saves behind one
 * singleton, routing most calls through Unity's Social API once the Play Games platform has been
 * activated. Login must run first: it builds a configuration with saved games enabled, activates
 * the platform, and authenticates. The UI and reporting methods silently do nothing until IsAuth
 * is true. LoadGame and SaveGame both open the same snapshot and hand a status back through their
 * callback, exchanging the payload as a UTF-8 string.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

public class GooglePlayManager : SingletonMonoBehaviour<GooglePlayManager> {
	public Action<bool> OnLogin = null;

	/// <summary>
	/// Activating the platform makes Play Games the backend behind Social, so the later
	/// Social.localUser, Social.Report* and Social.Show* calls go to Google Play.
	/// </summary>
	public void Login(Action<bool> callback) {
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
		.EnableSavedGames().Build();
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.DebugLogEnabled = false;
		PlayGamesPlatform.Activate();

		// Each handler is cleared after it fires, so a given callback runs at most once even if
		// authentication reports back again. OnLogin subscribers must re-register before the next
		// Login.
		Social.localUser.Authenticate((success) => {
			if(callback != null) {
				callback(success);
				callback = null;
			}
			if(OnLogin != null) {
				OnLogin(success);
				OnLogin = null;
			}
		});
	}

	public bool IsAuth {
		get { return Social.localUser.authenticated; }
	}

	public override void Init () {
	}

	public string GetUserName() {
		if(Social.localUser != null) {
			return Social.localUser.userName;
		}
		return string.Empty;
	}

	public string GetUserImageUrl() {
		// The cast assumes Social.localUser is the Play Games user, which holds after Login has
		// called Activate.
		PlayGamesLocalUser user = (PlayGamesLocalUser)Social.localUser;
		if(user != null) {
			return user.AvatarURL;
		}
		return string.Empty;
	}

	public void ShowAchievement() {
		if(!IsAuth) return;
		Social.ShowAchievementsUI();
	}

	public void ShowLeaderboard() {
		if(!IsAuth) return;
		Social.ShowLeaderboardUI();
	}

	public void ReportProgress(string id) {
		if(!IsAuth) return;
		Social.ReportProgress(id, 100.0, success => {
		});
	}

	public void ReportScore(string id, long score) {
		if(!IsAuth) return;

		Social.ReportScore(score, id, success => {
		});
	}

	public void LoadGame(Action<SavedGameRequestStatus, string> callback) {
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		// The snapshot is read from the network only. When copies conflict, the one with the
		// longest recorded playtime is kept, so the played time written by SaveGame decides which
		// copy survives.
		savedGameClient.OpenWithAutomaticConflictResolution(GetSaveFileName(), DataSource.ReadNetworkOnly, ConflictResolutionStrategy.UseLongestPlaytime, (openStatus, game) => {
			if(openStatus == SavedGameRequestStatus.Success) {
				savedGameClient.ReadBinaryData(game, (readStatus, data) => {
					if(readStatus == SavedGameRequestStatus.Success) {
						if(callback != null) {
							// openStatus is Success on this path, so the caller gets Success
							// together with the decoded text. On any failure the callback gets the
							// failing status and an empty string.
							callback(openStatus, Encoding.UTF8.GetString(data));
						}
					} else {
						if(callback != null) {
							callback(readStatus, string.Empty);
						}
					}
				});
			} else {
				if(callback != null) {
					callback(openStatus, string.Empty);
				}
			}
		});
	}

	public void SaveGame(string data, TimeSpan newPlayedTime, Action<SavedGameRequestStatus> callback) {
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		savedGameClient.OpenWithAutomaticConflictResolution(GetSaveFileName(), DataSource.ReadNetworkOnly, ConflictResolutionStrategy.UseLongestPlaytime, (openStatus, game) => {
			if(openStatus == SavedGameRequestStatus.Success) {
				SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
				// The played time should be the running total, since conflict resolution compares
				// it; the description embeds the local time of the save.
				builder = builder.WithUpdatedPlayedTime(newPlayedTime).WithUpdatedDescription("Saved game at " + DateTime.Now);
				SavedGameMetadataUpdate updatedMetadata = builder.Build();
				// The string is stored as UTF-8 bytes, matching the decoding in LoadGame.
				savedGameClient.CommitUpdate(game, updatedMetadata, Encoding.UTF8.GetBytes(data), (saveStatus, updatedGame) => {
					if(saveStatus == SavedGameRequestStatus.Success) {
						if(callback != null) {
							callback(saveStatus);
						}
					} else {
						if(callback != null) {
							callback(saveStatus);
						}
					}
				});
			} else {
				if(callback != null) {
					callback(openStatus);
				}
			}
		});
	}

	string GetSaveFileName() {
		// The snapshot name is the application identifier followed by ".userdata", so LoadGame and
		// SaveGame always address the same snapshot.
		return Application.identifier + ".userdata";
	}
}
