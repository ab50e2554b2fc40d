using System;
using Telsalia.Gram.Tower.Framework;
using UnityEngine;

public class Audio : ManagerBase<Audio> {
	private const float DICE_STEP = 100f;
	private const int DICE_STEPS = 4;

	private EffectDict m_dict;
	private AudioSource m_effects;
	private AudioSource m_ambient;
	/// <summary>
	/// One ambient clip per scene index, 0 up to BATTLE.
	/// </summary>
	private AudioClip[] m_ambientClips = new AudioClip[LoadSceneManager.BATTLE + 1];
	private int m_scene = -1;
	private bool m_silenced;
	private int m_diceStep;

	void Awake() {
		m_effects = gameObject.AddComponent<AudioSource>();
		m_ambient = gameObject.AddComponent<AudioSource>();
		m_ambient.loop = true;
		UnityEngine.Object l_prefab = Resources.Load("EffectDict");
		if (l_prefab != null) {
			// Kept across scene loads. Without the prefab, no effect sounds play.
			GameObject l_dict = (GameObject)Instantiate(l_prefab);
			DontDestroyOnLoad(l_dict);
			m_dict = l_dict.GetComponent<EffectDict>();
		}
		for (int i = 0; i < m_ambientClips.Length; i++) {
			m_ambientClips[i] = new AudioClip();
			m_ambientClips[i].name = "AMBIENT_" + i;
		}
		OnSoundSettingsUpdated();
	}

	public void PlayEffect(Effect i_effect) {
		AudioClip l_clip = m_dict == null ? null : m_dict.GetClip(i_effect);
		if (l_clip != null) {
			m_effects.PlayOneShot(l_clip);
		}
	}

	public void ResetDiceEffect() {
		m_diceStep = 0;
	}

	public void PlayDiceEffect(float i_power) {
		// Steps of 100 power, capped at 4: a power of 250 gives step 2, and 999 gives step 4.
		int l_step = Math.Min((int)(Math.Abs(i_power) / DICE_STEP), DICE_STEPS);
		// Plays only on reaching a higher step than any since the last reset, so at most four
		// plays per reset. Step 0 never plays.
		if (l_step > m_diceStep) {
			m_diceStep = l_step;
			PlayEffect(Effect.DICE_PASS);
		}
	}

	public void silenceAmbientUntilSceneChange() {
		m_silenced = true;
		updateAmbient();
	}

	public void setScene(int i_scene) {
		m_scene = i_scene;
		// A scene change ends any silence.
		m_silenced = false;
		updateAmbient();
	}

	public void OnSoundSettingsUpdated() {
		m_effects.mute = !Settings.Instance().IsSndEffectsEnabled();
		updateAmbient();
	}

	private void updateAmbient() {
		if (m_silenced || m_scene < 0 || m_scene >= m_ambientClips.Length || !Settings.Instance().IsSndAmbientEnabled()) {
			m_ambient.Stop();
			return;
		}
		// Restarts only when the clip changed or stopped, so repeated calls leave a running loop
		// alone.
		if (m_ambient.clip != m_ambientClips[m_scene] || !m_ambient.isPlaying) {
			m_ambient.clip = m_ambientClips[m_scene];
			m_ambient.Play();
		}
	}
}
