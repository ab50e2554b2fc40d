/*
 * Keeps one persistent IABConfig on its own GameObject. It holds the Android billing key, taken
 * from the first IAP static data entry whose platform is "android", and maps product SKUs to
 * currency codes.
 */
using System;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.StaticData;
using UnityEngine;

public partial class IABConfig : ManagerBase<IABConfig> {
	
	public static IABConfig config;

	string androidKey;

	void Start() {
		if (config != null) {
			return;
		}
		GameObject l_obj = new GameObject("config");
		DontDestroyOnLoad(l_obj);
		config = l_obj.AddComponent<IABConfig>();
		config.loadAndroidKey();
	}

	void loadAndroidKey() {
		StaticDataCollection<IAPData> l_iaps = Context.Instance().GetStaticData<StaticDataCollection<IAPData>>(Context.IAP);
		int l_size = l_iaps.GetSize();
		for (int i=0; i<l_size; i++) {
			IAPData l_iap = l_iaps.GetData(i);
			if (l_iap.platform.Equals("android")) {
				androidKey = l_iap.key;
				return;
			}
		}
	}
	
	public string GetAndroidKey() {
		return androidKey;
	}

	/// <summary>
	/// Takes the text before the first underscore and upper-cases it, e.g. "salt_100" gives "SALT".
	/// </summary>
	public string GetCurrencyTypeFromSku(string i_sku) {
		return i_sku.Split('_')[0].ToUpper();
	}
}
