using System;
using UnityEngine;
#if UNITY_IOS
using UnityEngine.SocialPlatforms.GameCenter;
#endif

public class PopupGameSocial : PopupBase
{
	public static event Action on_popup_game_social_achievements_event;

	public static event Action on_popup_game_social_leaderboards_event;

	private const string TITLE_GAME_CENTER = "Game Center";
	private const string TITLE_GOOGLE_PLAY = "Google Play";

	[SerializeField] private GameObject m_display_sign_out;
	[SerializeField] private UIGrid m_grid;
	[SerializeField] private UILabel m_label_title;
	[SerializeField] private UISprite m_frame;

	private Coroutine m_wait_for_login;
	private int m_frame_height_max;

	public void on_achievements_click()
	{
		Social.ShowAchievementsUI();

		TimeHelper.wait_to_call(this, on_wait_for_login_status_complete, ref m_wait_for_login, 0f);

		if (on_popup_game_social_achievements_event != null)
		{
			on_popup_game_social_achievements_event();
		}
	}

	public void on_leaderboards_click()
	{
		string leaderboard_adapter = Platforms.IsiOS ? "GameCenterLeaderboardsAdapter" : "GooglePlayGamesLeaderboardsAdapter";
		LeaderboardsManager.show_leaderboards(leaderboard_adapter, null);

		TimeHelper.wait_to_call(this, on_wait_for_login_status_complete, ref m_wait_for_login, 0f);

		if (on_popup_game_social_leaderboards_event != null)
		{
			on_popup_game_social_leaderboards_event();
		}
	}

	public void on_sign_out_click()
	{
		if (Platforms.IsiOS || Platforms.IsAmazon)
		{
			return;
		}

		dismiss(UISource.PopupGameSocialButtonSignOut);
		PopupManager.show<PopupGooglePlaySignOut>(UISource.PopupGameSocialButtonSignOut);
	}

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();

		m_wait_for_login = null;
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		UIHelper.set_value(m_label_title, Platforms.IsiOS ? TITLE_GAME_CENTER : TITLE_GOOGLE_PLAY);
		NGUITools.SetActive(m_display_sign_out, !Platforms.IsiOS);
		m_grid.Reposition();

		if (Platforms.IsiOS)
		{
			m_frame.height = m_frame_height_max - Mathf.FloorToInt(m_grid.cellHeight);
		}
	}

	private void on_wait_for_login_status_complete()
	{
		bool logged_in = Platforms.IsiOS ? GCGameCenterManager.IsLoggedIn : GCGooglePlayGamesManager.Instance.IsLoggedIn;
		if (!logged_in)
		{
			dismiss(UISource.PopupGameSocialLoginComplete);
		}
	}

	protected override void Awake()
	{
		base.Awake();

		m_frame_height_max = m_frame.height;
	}
}
