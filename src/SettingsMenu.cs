using UnityEngine;

/// <summary>
/// The settings menu.
/// </summary>
public class SettingsMenu : SystemGUIModule
{
    /// <summary>
    /// The "Options" key.
    /// </summary>
    [Localizable]
    public const string kOptionsKey = "Options";
    /// <summary>
    /// The music volume key.
    /// </summary>
    [Localizable]
    public const string kMusicVolumeKey = "Music Volume";
    /// <summary>
    /// The voice volume key.
    /// </summary>
    [Localizable]
    public const string kVoiceVolumeKey = "Voice Volume";
    /// <summary>
    /// The effects volume key.
    /// </summary>
    [Localizable]
    public const string kEffectsVolumeKey = "Effects Volume";
    /// <summary>
    /// The key for toggling fullscreen/windowed mode.
    /// </summary>
    [Localizable]
    public const string kFullscreenKey = "Fullscreen";
    /// <summary>
    /// The key for toggling the cursor.
    /// </summary>
    [Localizable]
    public const string kCursorKey = "Custom Cursors";
    /// <summary>
    /// The big fish copyright key.
    /// </summary>
    [Localizable]
    public const string kBigFishCopyrightKey = "Big Fish and the Big Fish logo are trademarks of Big Fish Games, Inc.";
    /// <summary>
    /// The left-handed mode key.
    /// </summary>
    [Localizable]
    public const string kLefthandedKey = "Left-handed Mode";
    /// <summary>
    /// The "Ok" key.
    /// </summary>
    [Localizable]
    public const string kOkKey = "Ok";
    /// <summary>
    /// The "Game Support" key.
    /// </summary>
    [Localizable]
    public const string kSupportKey = "Support";
    /// <summary>
    /// The Android URL to go to when opening support.
    /// </summary>
    public const string kAndroidSupportURL = "http://www.bigfishgames.com/help/index.html?rn=1873";

    #region Inspector variables

    /// <summary>
    /// The width of the menu.
    /// </summary>
    [SerializeField]
    protected float m_width = 0f;
    /// <summary>
    /// The rect used to draw the version info in the bottom-right of the screen.
    /// </summary>
    [SerializeField]
    protected ScriptableRect m_versionRect = null;
    /// <summary>
    /// The menus where this appears.
    /// </summary>
    [SerializeField]
    protected SystemGUIMenuSignup[] m_menus = null;
    /// <summary>
    /// The audio clips that play when the voice volume is changed.
    /// </summary>
    [SerializeField]
    protected AudioClip[] m_voiceVolumeFeedback = null;
    /// <summary>
    /// The audio clips that play when the SFX volume is changed.
    /// </summary>
    [SerializeField]
    protected AudioClip[] m_SFXVolumeFeedback = null;
    /// <summary>
    /// The key of the text to display beneath the button.
    /// </summary>
    [SerializeField]
    protected TaggedText m_copyrightKey = null;

    #endregion

    /// <summary>
    /// The AudioSource used to play voice sample.
    /// </summary>
    protected AudioSource m_voiceFeedbackSource = null;
    /// <summary>
    /// The AudioSource used to play SFX.
    /// </summary>
    protected AudioSource m_sfxFeedbackSource = null;
    /// <summary>
    /// The version string.
    /// </summary>
    protected string m_versionString = null;
    /// <summary>
    /// Whether or not to show the real build version info.
    /// </summary>
    protected bool m_showRealVersion = false;
    /// <summary>
    /// The "imaginary" version string shown unless the  version hotspot has been pressed..
    /// </summary>
    protected string m_imaginaryVersionString = null;
    /// <summary>
    /// The amount of time the version hotspot has been pressed.
    /// </summary>
    protected float m_versionInfoHoldTimer = 0f;
    /// <summary>
    /// The amount of time the version hotspot must be pressed.
    /// </summary>
    [SerializeField]
    protected float m_versionInfoHoldTime = 5f;

    /// <summary>
    /// The modes in which this object will operate.
    /// </summary>
    public override string[] ActiveModes { get { return new string[] { "settings" }; } }

    /// <summary>
    /// The version string.
    /// </summary>
    protected string VersionString
    {
        get
        {
            // Both strings are built once, together, on first access, so neither is null when
            // returned.
            if (m_versionString == null)
            {
                // For a product "Game", target "Android" and revision 123 this reads
                // "Game\n(Android r123)".
                m_versionString = string.Format("{0}\n({1} r{2})",
                    VersionInfo.ProductName,
                    VersionInfo.TargetName,
                    VersionInfo.Revision);
                m_imaginaryVersionString = string.Empty;
            }
            if (m_showRealVersion)
            {
                return m_versionString;
            }
            else
            {
                return m_imaginaryVersionString;
            }
        }
    }

    /// <summary>
    /// Adds the button to the main menu.
    /// </summary>
    public void Button()
    {
        if (GUILayout.Button(LocalText.Get(kOptionsKey))) //This piece may be a graphic in the designer's mockups
        {
            if (BFGLibSettings.EnableBFGLib)
            {
                BFGLib.LogOptionsShown();
            }
            // "settings" matches ActiveModes, so pushing it shows this menu.
            SystemGUI.PushState("settings");
        }
    }

    /// <summary>
    /// Draw the volume controls.
    /// </summary>
    protected void DrawVolumeControls()
    {
        GUILayout.Label(LocalText.Get(kMusicVolumeKey));
        AudioManager.BGMVolume = GUILayout.HorizontalSlider(AudioManager.BGMVolume, 0f, 1f);

        //When we change the voice volume, we'll audition the feedback.
        GUILayout.Label(LocalText.Get(kVoiceVolumeKey));
        // The old value is kept so that a change made this frame can be detected.
        float prevVoiceVol = AudioManager.VoiceVolume;
        AudioManager.VoiceVolume = GUILayout.HorizontalSlider(AudioManager.VoiceVolume, 0f, 1f);
        // An empty clip array turns off the audition. The source is created on the first change
        // and reused afterward, and its volume follows the slider.
        if ((m_voiceVolumeFeedback.Length> 0) && (AudioManager.VoiceVolume != prevVoiceVol))
        {
            if (m_voiceFeedbackSource == null)
            {
                m_voiceFeedbackSource = AudioManager.PlaySFX(m_voiceVolumeFeedback);
            }
            m_voiceFeedbackSource.volume = AudioManager.VoiceVolume;
        }

        //When we change the effects volume, we'll audition the feedback.
        GUILayout.Label(LocalText.Get(kEffectsVolumeKey));
        float prevSfxVol = AudioManager.SFXVolume;
        // The effects slider sets ambient volume to the same value as SFX volume.
        AudioManager.SFXVolume = AudioManager.AmbVolume = GUILayout.HorizontalSlider(AudioManager.SFXVolume, 0f, 1f);
        if ((m_SFXVolumeFeedback.Length > 0) && AudioManager.SFXVolume != prevSfxVol)
        {
            if (m_sfxFeedbackSource == null)
            {
                m_sfxFeedbackSource = AudioManager.PlaySFX(m_SFXVolumeFeedback);
            }
            m_sfxFeedbackSource.volume = AudioManager.SFXVolume;
        }
    }

    /// <summary>
    /// Draw the fullscreen controls, if possible.
    /// </summary>
    protected void DrawFullscreenControls()
    {
        if (ScreenSettings.AllowWindowedMode)
        {
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label(LocalText.Get(kFullscreenKey));
            // The screen mode is only flipped when the toggle's result differs, not assigned every
            // frame.
            if (Screen.fullScreen != GUILayout.Toggle(Screen.fullScreen, string.Empty))
            {
                Screen.fullScreen = !Screen.fullScreen;
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }
    }

    /// <summary>
    /// Draw the custom cursor controls, if possible.
    /// </summary>
    protected void DrawCursorControls()
    {
        if (InputSettings.AllowCustomCursors)
        {
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label(LocalText.Get(kCursorKey));
            // Like the fullscreen toggle, this only writes on an actual change.
            if (CursorManager.UseCustomCursors != GUILayout.Toggle(CursorManager.UseCustomCursors, string.Empty))
            {
                CursorManager.UseCustomCursors = !CursorManager.UseCustomCursors;
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }
    }

    protected void DrawHandednessControls()
    {
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label(LocalText.Get(kLefthandedKey));
        HybridInput.MirrorTouchscreenOffset = GUILayout.Toggle(HybridInput.MirrorTouchscreenOffset, string.Empty);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Draws the "ok" button.
    /// </summary>
    protected void DrawOkButton()
    {
        // Settings are saved only here. HandleEscape pops the state without saving.
        if (GUILayout.Button(LocalText.Get(kOkKey)))
        {
            GameSettings.SaveSettings();
            SystemGUI.PopState();
        }
    }

    /// <summary>
    /// Draw the big fish copyright notice.
    /// </summary>
    protected void DrawCopyrightNotice()
    {
        if (m_copyrightKey != null)
        {
            // The designer-set label is shown when assigned. The trademark line is shown only when
            // EnableBFGLib is set.
            GUILayout.Label(LocalText.Get(m_copyrightKey.text), "BusinessLabel");
        }
        if (BFGLibSettings.EnableBFGLib)
        {
            GUILayout.Label(LocalText.Get(kBigFishCopyrightKey), "BusinessLabel");
        }
    }

    protected void DrawVersionInfo()
    {
        // The last layout rect must be the box closed by EndVertical in DrawGUI. m_versionRect.x
        // is an inset from its right edge. With lastRect x=100, width=400 and versionRect x=10,
        // width=80, the left edge is 100+400-10-80 = 410.
        Rect lastRect = GUILayoutUtility.GetLastRect();
        Rect versionRect = new Rect(
            lastRect.x + lastRect.width - m_versionRect.x - m_versionRect.width,
            lastRect.y + m_versionRect.y,
            m_versionRect.width,
            m_versionRect.height);
        GUIStyle ofuscatedStyle = new GUIStyle("BusinessLabel");
        ofuscatedStyle.alignment = TextAnchor.UpperRight;
        Color textCol = ofuscatedStyle.normal.textColor;
        textCol.a = .5f;
        // Half alpha. It is reset to white below so that later GUI is not drawn faded.
        GUI.contentColor = textCol;
        if (GUI.RepeatButton(versionRect, VersionString, ofuscatedStyle))
        {
            // The timer grows while the button is held. After m_versionInfoHoldTime (5 s by
            // default) it toggles the real version and restarts, so a longer hold toggles again.
            m_versionInfoHoldTimer += Time.deltaTime;
            if (m_versionInfoHoldTimer > m_versionInfoHoldTime)
            {
                m_showRealVersion = !m_showRealVersion;
                m_versionInfoHoldTimer = 0f;
            }
        }
        else if (Event.current.type == EventType.Repaint)
        {
            // The timer is reset only on Repaint, so other event passes in the same frame do not
            // clear it during a hold.
            m_versionInfoHoldTimer = 0f;
        }
        GUI.contentColor = Color.white;

    }

    /// <summary>
    /// Draw the GUI.
    /// </summary>
    public override void DrawGUI()
    {
        SystemGUI.StartFlexibleCenteredBox(m_width);
        GUILayout.Label(LocalText.Get(kOptionsKey)); //This piece may be a graphic in the designer's mockups
        GUILayout.Space(35.0f);

        DrawVolumeControls();
        GUILayout.Space(20.0f);
        DrawFullscreenControls();
        DrawCursorControls();
        GUILayout.Space(35.0f);
        DrawOkButton();
        DrawCopyrightNotice();
        // These End calls must stay paired with what StartFlexibleCenteredBox opens.
        GUILayout.EndVertical();

        // Drawn right after EndVertical, so GetLastRect in DrawVersionInfo returns the box.
        DrawVersionInfo();
        GUILayout.FlexibleSpace();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Handles the escape key.
    /// </summary>
    public override void HandleEscape()
    {
        SystemGUI.PopState();
    }
    
    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected void Awake()
    {
        // m_menus must be assigned. The Button is added to each listed menu at its draw order.
        foreach (SystemGUIMenuSignup signup in m_menus)
        {
            signup.menu.AddButton(Button, signup.drawOrder);
        }
    }
}
