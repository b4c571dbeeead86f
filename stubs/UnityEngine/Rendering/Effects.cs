// Stand-in for UnityEngine (Unity is not rebuilt here): ParticleSystem play state and Terrain data; nothing is simulated.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;
        }

        public class EmissionModule
        {
            public MinMaxCurve rate = new MinMaxCurve { constant = 10 };
        }

        public EmissionModule emission = new EmissionModule();
        public bool playOnAwake = true;
        public float time;
        public int particleCount;
        // Until played or stopped, a system plays from its awake (once its object is active) when playOnAwake is set.
        bool? playing;
        public bool isPlaying { get { return playing ?? (playOnAwake && gameObject.activeInHierarchy); } private set { playing = value; } }

        void SetPlaying(bool on, bool withChildren)
        {
            foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) ps.isPlaying = on;
        }

        public void Play(bool withChildren = true) { SetPlaying(true, withChildren); }
        public void Stop(bool withChildren = true) { SetPlaying(false, withChildren); }

        public void Emit(int count) { particleCount += count; }
    }

    public class SplatPrototype
    {
        public Texture2D texture;
    }

    // A terrain with no detail or splat painting; maps read back empty at the set sizes.
    public class TerrainData : Object
    {
        public Vector3 size = new Vector3(1000, 600, 1000);
        public int detailWidth = 1024, detailHeight = 1024, alphamapWidth = 512, alphamapHeight = 512;
        public SplatPrototype[] splatPrototypes = new SplatPrototype[0];

        public int[,] GetDetailLayer(int xBase, int yBase, int width, int height, int layer) { return new int[height, width]; }
        public float[,,] GetAlphamaps(int x, int y, int width, int height) { return new float[height, width, splatPrototypes.Length]; }
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData;
        public static Terrain activeTerrain { get { return FindObjectOfType<Terrain>(); } }
    }
}
