// Stand-in for UnityEngine (Unity is not rebuilt here): layer masks and a name-to-layer table.
namespace UnityEngine
{
    public struct LayerMask
    {
        // Built-in layers; other names take the next free user layer (8+) when first asked for.
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null };

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int mask) => new LayerMask { value = mask };

        public static int NameToLayer(string layerName)
        {
            int i = System.Array.IndexOf(names, layerName);
            if (i >= 0) return i;
            i = System.Array.IndexOf(names, null, 8);
            if (i >= 0) names[i] = layerName;
            return i;
        }
    }
}
