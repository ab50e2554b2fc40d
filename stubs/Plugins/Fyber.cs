// Stand-in for the Fyber offer-wall plug-in: the offer wall opens nothing and never rewards.
using UnityEngine;

namespace com.fyber.plugins.unity {
	public delegate void RewardListener(string i_currencyName, double i_currencyAmount, bool i_engagementMetricsUpdated, string i_transactionId, string i_signature);

	public class UrlHelper {
		public void OfferWall() {
			Debug.Log("Fyber offer wall: not available");
		}
	}

	public static class FyberPlugin {
		public static RewardListener listener;

		public static void SetRewardListener(RewardListener i_listener) {
			listener = i_listener;
		}
	}
}
