/*
 * Holds the sound and language preferences as one SettingObj stored under Context.SETTINGS.
 * loadFromCtx runs at construction and again on each manager reset registered with Context,
 * falling back to defaults when nothing is stored. Each setter changes one field, notifies
 * LocalizationMan or Audio, and then writes the whole object back.
 */
using System;
using Telsalia.Gram.Tower.Framework;

public class Settings : ManagerBase<Settings>
{
    public class SettingObj
    {
        public bool snd_ambient;
        public bool snd_effects;
        public string lang;
    }

    private SettingObj m_settings;

#region public methods

    private Settings()
    {
        Context.Instance().RegisterManagerReset(loadFromCtx);

        loadFromCtx();
    }

#region setters and getters

    public string GetLanguage()
    {
        return m_settings.lang;
    }

    /// <summary>
    /// LocalizationMan is updated before the new value is saved.
    /// </summary>
    public void SetLanguage(string i_lang)
    {
        m_settings.lang = i_lang;
        ManagerBase<LocalizationMan>.Instance().SetLang(i_lang);
        updateSettings();
    }

    public Boolean IsSndAmbientEnabled()
    {
        return m_settings.snd_ambient;
    }

    public void SetSndAmbient(bool i_switch)
    {
        m_settings.snd_ambient = i_switch;
        // Audio is told after the field changes, so it reads the new value back through this
        // manager.
        Audio.Instance().OnSoundSettingsUpdated();
        updateSettings();
    }

    public Boolean IsSndEffectsEnabled()
    {
        return m_settings.snd_effects;
    }

    public void SetSndEffects(bool i_switch)
    {
        m_settings.snd_effects = i_switch;
        Audio.Instance().OnSoundSettingsUpdated();
        updateSettings();
    }

#endregion

#endregion
#region Private Methods

    private void loadFromCtx()
    {
        m_settings = Context.Instance().Get<SettingObj>(Context.SETTINGS);
        if (m_settings == null)
        {
            m_settings = getDefaultSettings();
        }
    }

    private void updateSettings()
    {
        Context.Instance().Set<SettingObj>(Context.SETTINGS, m_settings);
    }

    private SettingObj getDefaultSettings()
    {
        SettingObj obj = new SettingObj();
        obj.snd_ambient = true;
        obj.snd_effects = true;
        // With lang left null, GetLanguage returns null until SetLanguage is called.
        obj.lang = null;
        return obj;
    }

#endregion
}
