/*
 * Drives the settings and about screens: the toggles, the language carousel, the page button, and
 * audio when switched on or off. Each toggle is checked through its DataManager flag, its button
 * sprite, and the Android calls or audio history it produces.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Snowball.Tests
{
	public class SettingsTests : GameTest
	{
		[Fact]
		public void TogglesSwitchSoundMusicVibrationAndNotifications()
		{
			// The device reports no vibrator, yet switching vibration back on is still expected to
			// call Haptic.vibrate.
			AndroidJavaObject.answers["hasVibrator"] = false;
			Start();
			Click("btnSettings");
			game.Wait(1f);
			Click("btnSettingsSound");
			Assert.True(DataManager.Instance.soundDisable);
			Assert.Equal("sound[1]", Find<Image>("btnSettingsSound").sprite.name);
			// With sound now off, clicking the music toggle must add nothing to the audio history.
			int sounds = AudioSource.history.Count;
			Click("btnSettingsMusic");
			Assert.Equal(sounds, AudioSource.history.Count);
			Assert.True(MusicController.instance.GetComponent<AudioSource>().mute);
			Click("btnSettingsVibro");
			Click("btnSettingsVibro");
			Assert.False(DataManager.Instance.vibroDisable);
			Assert.EndsWith("Haptic.vibrate(com.unity3d.player.UnityPlayer.currentActivity())", AndroidJavaObject.calls.Last());
			Click("btnSettingsNotif");
			Assert.True(DataManager.Instance.notificationsOn);
			Assert.Equal("notif[0]", Find<Image>("btnSettingsNotif").sprite.name);
			Assert.Equal("Permission.RequestUserPermission(android.permission.POST_NOTIFICATIONS)", AndroidJavaObject.calls.Last());
			// Turning notifications off again must make no Android call. The permission is
			// requested only when switching on.
			int calls = AndroidJavaObject.calls.Count;
			Click("btnSettingsNotif");
			Assert.Equal(calls, AndroidJavaObject.calls.Count);
		}

		[Fact]
		public void ScrollingTheFlagsSwitchesTheLanguageOfEveryLabelAndImage()
		{
			Start();
			Click("btnSettings");
			game.Wait(1f);
			Assert.Equal("settings", Find<Text>("lblSettings").text);
			// A drag of -132 moves one flag, to language index 1. Text labels switch and the
			// ball-change sound plays.
			game.Drag("scrollRect", -132f);
			game.Wait(2f);
			Assert.Equal(1, DataManager.Instance.languageIndex);
			Assert.Equal("настройки", Find<Text>("lblSettings").text);
			Assert.Contains("changeBallSound", AudioSource.history);
			Click("btnClose");
			game.Wait(1f);
			Play();
			game.Tap();
			Crash();
			game.Wait(3f);
			Click("btnClose");
			game.Wait(2f);
			// Image labels are expected to carry the language index in their sprite name.
			Assert.Equal("imgLabelScore[1]", Find<Image>("imgLabelScore").sprite.name);
			Assert.Equal("призовая игра", Find<Text>("lblBtnPrize0").text);
		}

		[Fact]
		public void AboutOpensThePageAddress()
		{
			Start();
			Click("btnInfo");
			game.Wait(1f);
			Click("btnVisitPage");
			// Exactly one URL is opened, and it is the page address held in RSettings.
			Assert.Equal(RSettings.GetString(RSettings.FacebookPage), Application.openedUrls.Single());
		}

		[Fact]
		public void SoundsAndMusicPlayAndStaySilentWhenSwitchedOff()
		{
			Start();
			// The main theme is the first sound. With both sound and music disabled a run plays
			// nothing, and a restart still starts the theme, muted.
			Assert.Equal("mainThemeMusic", AudioSource.history.First());
			Assert.Contains("logoSound", AudioSource.history);
			DataManager.Instance.soundDisable = true;
			DataManager.Instance.musicDisable = true;
			AudioSource.history.Clear();
			Play();
			game.Tap();
			Crash();
			Assert.Empty(AudioSource.history);
			Start();
			Assert.Equal(new[] { "mainThemeMusic (muted)" }, AudioSource.history);
		}
	}
}
