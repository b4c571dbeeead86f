// Stand-in for UnityEngine (Unity is not rebuilt here): RectTransform without layout, and TextAnchor.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
        // Anchors are taken as together and the pivot as centred, so the rect is sizeDelta around the pivot.
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }

    public enum TextAnchor { MiddleLeft }
}
