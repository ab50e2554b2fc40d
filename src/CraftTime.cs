/*
 * Shows the crafting state of one floor, chosen by timerType, on a child label and keeps an
 * optional anvil animation in step with it. In Start and then about once a second, checkState
 * rebuilds the state and the remaining time from CraftManager's floor data. setLabels then writes
 * a localized ready or idle text or a countdown. The label keeps its initial text until the first
 * one-second tick.
 */
using UnityEngine;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.Data;
using Telsalia.Gram.Tower.Framework.Tools;

public class CraftTime : MonoBehaviour {

    private UILabel label;
    private System.Diagnostics.Stopwatch m_watch;
    private CraftState m_state = CraftState.IDLE;
    private long m_timeLeft = 0;
    public GameObject anvil;

    public TimerType timerType;

    private CraftingFloorDO floor;
    
	void Start () {
        label = gameObject.GetComponentInChildren<UILabel>();
        m_watch = new System.Diagnostics.Stopwatch();
        m_watch.Start();
        checkState();
    }
	
	void Update () {
        // every sec
        if (m_watch.ElapsedMilliseconds > 1000) {
            m_watch.Reset();
            m_watch.Start();

            if (m_state == CraftState.CRAFTING) {
                // count down until ready
                m_timeLeft = m_timeLeft - 1000;
                if (m_timeLeft <= 0) {
                    m_state = CraftState.CARDREADY;
                }
            }
            checkState();
            setLabels();
        }
	}

    private void checkState() {
        
        if (timerType == TimerType.FABLE) {
            floor = ManagerBase<CraftManager>.Instance().getCraftingFloorStatus("FABLE");
        } else if (timerType == TimerType.GREEK) {
            floor = ManagerBase<CraftManager>.Instance().getCraftingFloorStatus("GREEK");
        }

        if (floor != null && floor.m_craftTargetLevel > 0) {
            // The start time is in milliseconds and craftTime in seconds: a start of 1,000,000 and
            // a craftTime of 90 finish at 1,090,000.
            long craftFinish = floor.m_startTime + DataManager.GetCardDataByLevel(floor.m_craftTargetLevel).craftTime * 1000;
            long now = Telsalia.Gram.Tower.Framework.Tools.Time.CurrentTimeInMillis();
            m_timeLeft = craftFinish - now;
            if (m_timeLeft <= 0) {
                m_state = CraftState.CARDREADY;
            } else {
                m_state = CraftState.CRAFTING;
            }
        } else {
            m_state = CraftState.IDLE;
            m_timeLeft = 0;
        }
    }

    private void setLabels() {
        if (m_state == CraftState.CARDREADY) {
            label.text = ManagerBase<LocalizationMan>.Instance().GetValue("memory_ready");
            
            // Because the animation is stopped here, the pickup sound plays on the first ready
            // tick and not again while the animation stays stopped.
            if (anvil != null && anvil.animation.isPlaying) {
                anvil.animation.Stop();
                if (ManagerBase<UserManager>.Instance().GetCharacter() == UserManager.KNIGHT) {
                    Audio.Instance().PlayEffect(Effect.UI_MENU_PICKMEMORY_KNIGHT);
                } else {
                    Audio.Instance().PlayEffect(Effect.UI_MENU_PICKMEMORY_WITCH);
                }
            }
        } else if (m_state == CraftState.IDLE) {
            label.text = ManagerBase<LocalizationMan>.Instance().GetValue("recall_memory");
            if (anvil != null && anvil.animation.isPlaying) {
                anvil.animation.Stop();
            }
        } else {
            System.TimeSpan ts = System.TimeSpan.FromMilliseconds(m_timeLeft);

            if (anvil != null && !anvil.animation.isPlaying) {
                anvil.animation.Play("craft");
            }

            // Hours leave out whole days; 90 seconds shows as 01:30 and 45 seconds as 45.
            if (ts.Hours > 0) {
                label.text = string.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
            } else if (ts.Minutes > 0) {
                label.text = string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
            } else {
                label.text = string.Format("{0:00}", ts.Seconds);
            }        
        }
    }

    private enum CraftState {
        IDLE,
        CRAFTING,
        CARDREADY
    }
}
