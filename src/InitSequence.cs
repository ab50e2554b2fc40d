/*
 * Drives the startup screen. Start creates the core singletons and takes a first snapshot of
 * whether the Context holds a user id, user data matching it, and the artwork, card and skill
 * data. Once the logo tween reports done, Update tests those flags every frame in that order.
 * While one is missing it shows the matching localized message, and recheck refreshes the snapshot
 * about once a second and warns about the connection at growing intervals. When all are present it
 * starts the game managers and then either loads the character's home scene or asks for a name.
 */
using System.Diagnostics;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.ComLayer;
using Telsalia.Gram.Tower.Framework.Data;
using Telsalia.Gram.Tower.Framework.StaticData;
using Requests;
using UnityEngine;

public class InitSequence : MonoBehaviour {
	
	/// <summary>
	/// Static so other code can set it; the next Update that finds valid user data sends one Adjust
	/// event with the user id and clears the flag.
	/// </summary>
	public static bool TRACK_USER = false;

    public UILabel Display;
    public GameObject CoverSprite;

    Stopwatch m_watch = new Stopwatch();
	Stopwatch m_connectionWatch = new Stopwatch();
    /// <summary>
    /// Multiplier for the connection warning delay, raised by one after each warning, so warnings
    /// come after 5 s, then 10 s more, then 15 s more of failed checks.
    /// </summary>
    int tries = 1;
	
    bool dataCheck;
    bool userCheck;
    bool userDataCheck;
    bool logoTweenComplete;
    bool nameRequested;
    bool alreadyLoading;

    void Awake() {
        try {
            Adjust.appDidLaunch("ADJUST_APP_TOKEN", com.adjust.sdk.AdjustUtil.AdjustEnvironment.Production, com.adjust.sdk.AdjustUtil.LogLevel.Info, true);
        } catch (System.Exception e) {
            UnityEngine.Debug.LogError("ADJUST was not able to start.");
        }
    }
	
	void Start () {
		LocalizationMan.Instance();
		Context.Instance();
		Settings.Instance();
		Audio.Instance();
		PacketManager.Instance();
		MultiplayerManager.Instance();
		Analytics.Instance();
		UpdateManager.Instance();
		Server.Instance();
        validateState();
	}

    void validateState() {
        string userId = Context.Instance().Get(Context.USERID);
        // A null or empty id counts as not registered.
        userCheck = userId != null && !userId.Equals(string.Empty);
        UserDO user = Context.Instance().Get<UserDO>(Context.USERDATA);
        // User data only counts when its m_id equals the stored user id, so data left from another
        // account fails the check.
        userDataCheck = user != null && user.m_id != null && user.m_id.Equals(userId);
        dataCheck = Context.Instance().Get(Context.ARTDATA, typeof(System.Collections.Generic.List<ArtworkData>)) != null && Context.Instance().Get(Context.CARDDATA, typeof(System.Collections.Generic.List<CardData>)) != null && Context.Instance().Get(Context.SKILLDATA, typeof(System.Collections.Generic.List<SkillData>)) != null;
    }

    /// <summary>
    /// Nothing happens until LogoTweenComplete has been called.
    /// </summary>
    void Update() {
		if (logoTweenComplete) {
            if (userCheck) {
                if (userDataCheck) {
                    if (TRACK_USER) {
                        TRACK_USER = false;
                        UserDO user = Context.Instance().Get<UserDO>(Context.USERDATA);
                        System.Collections.Generic.Dictionary<string, string> eventData = new System.Collections.Generic.Dictionary<string, string>();
                        eventData.Add("userID", user.m_id);
                        try {
                            Adjust.trackEvent("ADJUST_EVENT_TOKEN", eventData);
                        } catch (System.Exception) {
                            UnityEngine.Debug.LogError("ADJUST failed to track event.");
                        }
                    }
                    if (dataCheck) {
                        // This branch runs on every frame while all checks hold; alreadyLoading
                        // and nameRequested keep the scene load and the name request to one call
                        // each.
                        initManagers();
                        m_watch.Stop();
                        m_watch.Reset();
                        if (UserManager.Instance().IsNameOk()) {
                            if (!alreadyLoading) {
                                alreadyLoading = true;
                                LoadSceneManager.Instance().loadCharacterHome();
                            }
                        }
                        else if (!nameRequested) {
                            UserManager.Instance().RequestName();
                            nameRequested = true;
                        }
                    }
                    else {
                        setStaticDataMessage();
                        recheck();
                    }
                }
                else {
                    setUserDataMessage();
                    recheck();
                }
            }
            else {
                setRegisterMessage();
                recheck();
            }	
		}
	}

    void setStaticDataMessage() {
        if (Display != null) {
            Display.text = LocalizationMan.Instance().GetValue("static_sata_message");
        }
    }

    void setUserDataMessage() {
        if (Display != null) {
            Display.text = LocalizationMan.Instance().GetValue("user_data_message");
        }
    }

    void setRegisterMessage() {
        if (Display != null) {
            Display.text = LocalizationMan.Instance().GetValue("register_message");
        }
    }

    /// <summary>
    /// Called on every frame while a check fails; the one-second watch limits how often
    /// validateState runs, and the connection watch counts separately toward the warning.
    /// </summary>
    void recheck() {
        if (!m_watch.IsRunning) {
            m_watch.Start();
        }
		if(!m_connectionWatch.IsRunning) {
			m_connectionWatch.Start();
		}
        if (m_watch.ElapsedMilliseconds > 1000L) {
            validateState();
            m_watch.Stop();
            m_watch.Reset();
        }
		if(m_connectionWatch.ElapsedMilliseconds > 5000L * tries) {
			tries++;
			// No connection warning is shown while UpdateManager reports that an update is
			// required.
			if(!UpdateManager.IsUpdateRequired()) {
				PopupPanel.Instance.showWarningPanel(LocalizationMan.Instance().GetValue("connection_error_title"), null, LocalizationMan.Instance().GetValue("connection_error_desc"), LocalizationMan.Instance().GetValue("connection_error_but"));
			}
			m_connectionWatch.Stop();
			m_connectionWatch.Reset();
		}
    }

    void initManagers() {
        UserManager.Instance();
        CraftManager.Instance();
        ResourceManager.Instance();
        DeckManager.Instance();
        SocialManager.Instance();
        SeasonManager.Instance();
    }

    /// <summary>
    /// Called when the logo animation ends; it unlocks the Update sequence and shows the cover
    /// sprite if one is assigned.
    /// </summary>
    public void LogoTweenComplete() {
		logoTweenComplete = true;
        if (CoverSprite != null) {
            CoverSprite.SetActive(true);
        }
	}
}
