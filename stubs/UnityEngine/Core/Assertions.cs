// Stand-in for UnityEngine.Assertions (Unity is not rebuilt here): src/ names the namespace only.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
		public static void IsTrue(bool condition, string message = null) { if (!condition) throw new System.Exception("Assertion failed: " + message); }
	}
}
