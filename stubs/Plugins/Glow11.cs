// Stand-in for the Glow 11 image-effect plug-in: the component and its resolution setting, no rendering.
using UnityEngine;

namespace Glow11 {
	public enum Resolution { Full, Half, Quarter }

	public class Glow11 : MonoBehaviour {
		public Resolution rerenderResolution;
	}
}
