/*
 * About every two seconds, reads one resource count from ResourceManager and writes it into
 * localized text on this object's UILabel.
 */
using UnityEngine;
using Telsalia.Gram.Tower.Framework;

public class ResDisplay : MonoBehaviour {

    public EnumResDisplayType DISPLAY;
    private System.Diagnostics.Stopwatch m_watch;

	void Start () {
        m_watch = new System.Diagnostics.Stopwatch();
        m_watch.Start();
	}
	
	void Update () {
        // Nothing is written until the first two seconds pass, so the label shows its initial text
        // until then.
        if (m_watch.ElapsedMilliseconds > 2000) {
	        long currency = 0;
	        // A DISPLAY value not listed here leaves the label unchanged.
	        switch (DISPLAY) {
                case EnumResDisplayType.SALT:
	                currency = ManagerBase<ResourceManager>.Instance().GetResource("SALT");
	                gameObject.GetComponent<UILabel>().text = ManagerBase<LocalizationMan>.Instance().GetValue("salt", ""+currency);
	                break;
                case EnumResDisplayType.FABLE:
                    currency = ManagerBase<ResourceManager>.Instance().GetResource("FABLE");
                    // FABLE and GREEK share the memory_shards text and differ only in which
                    // resource count they pass.
                    gameObject.GetComponent<UILabel>().text = ManagerBase<LocalizationMan>.Instance().GetValue("memory_shards", "" + currency);
	                break;
                case EnumResDisplayType.GREEK:
                    currency = ManagerBase<ResourceManager>.Instance().GetResource("GREEK");
                    gameObject.GetComponent<UILabel>().text = ManagerBase<LocalizationMan>.Instance().GetValue("memory_shards", "" + currency);
                    break;
	        }
            m_watch.Reset();
            m_watch.Start();
        }
	}
}
