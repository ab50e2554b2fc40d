using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Modal popup. One shows at a time; a popup asked for while another is open waits its turn. A
/// button's callback runs while its popup is still the open one, so popups it asks for queue behind
/// those already waiting.
/// </summary>
public class PopupPanel : UIPanel<PopupPanel> {

	private class Popup {
		public string m_title;
		public string m_desc;
		public string m_yesBtn;
		public string m_noBtn;
		public Action m_onYes;
		public Action m_onNo;
		public Action<string> m_onInput;
		public bool m_isQueue;
	}

	private UILabel m_title;
	private UILabel m_desc;
	private UIInput m_input;
	private UIButton m_yes;
	private UIButton m_no;
	private Popup m_current;
	/// <summary>
	/// Popups waiting behind m_current, in request order.
	/// </summary>
	private Queue<Popup> m_waiting = new Queue<Popup>();

	protected override void Build() {
		m_title = AddLabel("Title", string.Empty);
		m_desc = AddLabel("Description", string.Empty);
		m_input = AddInput("Input");
		// Submitting the input acts as the yes button.
		EventDelegate.Add(m_input.onSubmit, OnYes);
		m_yes = AddButton("YesButton", string.Empty, OnYes);
		m_no = AddButton("NoButton", string.Empty, OnNo);
	}

	public void showWarningPanel(string i_title, Action i_onOk, string i_desc, string i_btn = null) {
		Popup l_popup = new Popup();
		l_popup.m_title = i_title;
		l_popup.m_desc = i_desc;
		l_popup.m_yesBtn = i_btn;
		l_popup.m_onYes = i_onOk;
		enqueue(l_popup);
	}

	public void showYesNoPanel(string i_title, Action i_onYes, Action i_onNo, string i_desc, string i_yesBtn, string i_noBtn) {
		Popup l_popup = new Popup();
		l_popup.m_title = i_title;
		l_popup.m_desc = i_desc;
		l_popup.m_yesBtn = i_yesBtn;
		l_popup.m_noBtn = i_noBtn ?? Text("popup_btn_no");
		l_popup.m_onYes = i_onYes;
		l_popup.m_onNo = i_onNo;
		enqueue(l_popup);
	}

	public void showInputPanel(string i_title, Action<string> i_onInput, string i_desc, string i_btn) {
		Popup l_popup = new Popup();
		l_popup.m_title = i_title;
		l_popup.m_desc = i_desc;
		l_popup.m_yesBtn = i_btn;
		l_popup.m_onInput = i_onInput;
		enqueue(l_popup);
	}

	/// <summary>Called every frame while matchmaking: updates the waiting popup in place.</summary>
	public void showBattleQueuePanel(string i_title, string i_desc) {
		Popup l_popup = null;
		// Only one matchmaking popup exists: the open one if it is the queue popup, else the last
		// waiting one, else a new one.
		if (m_current != null && m_current.m_isQueue) {
			l_popup = m_current;
		} else {
			foreach (Popup l_waiting in m_waiting) {
				if (l_waiting.m_isQueue) {
					l_popup = l_waiting;
				}
			}
		}
		if (l_popup == null) {
			l_popup = new Popup();
			l_popup.m_isQueue = true;
			// enqueue may open it at once and make it m_current; the check below then draws the
			// new text.
			enqueue(l_popup);
		}
		l_popup.m_title = i_title;
		l_popup.m_desc = i_desc;
		// A waiting queue popup only stores the text; it is drawn when its turn comes.
		if (l_popup == m_current) {
			display(l_popup);
		}
	}

	public void showPopup(string i_currencyType, object i_content, string i_smallImageUrl = null, string i_largeImageUrl = null) {
		showWarningPanel(Text("purchase_popup_title"), null, Convert.ToString(i_content), null);
	}

	/// <summary>Closes the matchmaking popup, open or waiting.</summary>
	public void closePopup() {
		// Drops only queue popups; the others keep their order.
		m_waiting = new Queue<Popup>(m_waiting.Where(l => !l.m_isQueue));
		if (m_current != null && m_current.m_isQueue) {
			close(m_current);
		}
	}

	/// <summary>
	/// Closes only the current popup; the next waiting one opens, and the panel hides only when
	/// none wait.
	/// </summary>
	public override void Hide() {
		if (m_current != null) {
			close(m_current);
		}
	}

	private void enqueue(Popup i_popup) {
		m_waiting.Enqueue(i_popup);
		// While a popup is open the new one just waits; showNext runs when the current one closes.
		if (m_current == null) {
			showNext();
		}
	}

	private void showNext() {
		if (m_waiting.Count == 0) {
			// Nothing waits: the panel hides through the base class, not this override.
			base.Hide();
			return;
		}
		m_current = m_waiting.Dequeue();
		display(m_current);
		Open();
	}

	private void display(Popup i_popup) {
		m_title.text = i_popup.m_title ?? string.Empty;
		m_desc.text = i_popup.m_desc ?? string.Empty;
		m_input.value = string.Empty;
		m_input.gameObject.SetActive(i_popup.m_onInput != null);
		// Queue popups have no yes button; only closePopup or Hide closes them.
		m_yes.gameObject.SetActive(!i_popup.m_isQueue);
		m_yes.GetComponent<UILabel>().text = i_popup.m_yesBtn ?? Text("popup_btn_default_txt");
		// The no button shows only when a label was given; showYesNoPanel always gives one.
		m_no.gameObject.SetActive(i_popup.m_noBtn != null);
		m_no.GetComponent<UILabel>().text = i_popup.m_noBtn ?? string.Empty;
	}

	private void close(Popup i_popup) {
		// Closing a popup that is not the current one does nothing.
		if (m_current == i_popup) {
			m_current = null;
			showNext();
		}
	}

	private void OnYes() {
		Popup l_popup = m_current;
		// Ignored for queue popups, which also covers submitting the input.
		if (l_popup == null || l_popup.m_isQueue) {
			return;
		}
		// Input popups pass the typed text; their m_onYes is never called.
		if (l_popup.m_onInput != null) {
			l_popup.m_onInput(m_input.value);
		} else if (l_popup.m_onYes != null) {
			l_popup.m_onYes();
		}
		// Closing before the callback would open the next popup while the callback still runs.
		close(l_popup);
	}

	private void OnNo() {
		Popup l_popup = m_current;
		if (l_popup == null) {
			return;
		}
		if (l_popup.m_onNo != null) {
			l_popup.m_onNo();
		}
		close(l_popup);
	}
}
