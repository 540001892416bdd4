// Stand-ins for the Standard Assets camera effects: components that can be enabled and draw nothing.
namespace UnityStandardAssets.ImageEffects
{
	public class BloomOptimized : UnityEngine.MonoBehaviour { }

	public class Antialiasing : UnityEngine.MonoBehaviour { }
}
