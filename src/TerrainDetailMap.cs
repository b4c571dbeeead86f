/*
 * Builds, once and on first use, a per-cell map of terrain detail for the active terrain and
 * answers whether a world position lies on detail. The Instance getter creates the object and runs
 * Initialize, which merges detail layers 0 to 4, except layer 2, by keeping the highest value per
 * cell; GetDetailAmount then turns world x and z into a cell and reads it.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

public class TerrainDetailMap
{
    private static TerrainDetailMap instance;
    private Terrain terrain;
    private TerrainData terrainData;
    private Vector3 terrainPos;

    private int[,] totalDetailMap;

    private bool startedFetch;
    private bool completedFetch;

    public static TerrainDetailMap Instance
    {
        get 
        {
            if (instance == null)
            {
                instance = new TerrainDetailMap();
                instance.Initialize();
            }
            return instance; 
        }
    }

    private void Initialize()
    {
        startedFetch = true;
        terrain = Terrain.activeTerrain;
        terrainData = terrain.terrainData;
        terrainPos = terrain.transform.position;

        int layers = 5;
        Debug.Log("Layers: " + layers);
        Debug.Log("Width: " + terrainData.detailWidth);
        Debug.Log("Height: " + terrainData.detailHeight);
        int totalFetches = 0;

        // Same size as a detail layer; each cell ends up holding the largest value any included
        // layer has there.
        totalDetailMap = new int[terrainData.detailWidth, terrainData.detailHeight];

        for (int l = 0; l < layers; l++)
        {
            // Layer 2 is left out of the merged map.
            if (l == 2)
            {
                continue;
            }

            int[,] detailMap = terrainData.GetDetailLayer(0, 0, terrainData.detailWidth, terrainData.detailHeight, l);

            for (int x = 0; x < terrainData.detailWidth; x++)
            {
                for (int y = 0; y < terrainData.detailHeight; y++)
                {
                    if (detailMap[x, y] > totalDetailMap[x, y])
                    {
                        totalDetailMap[x, y] = detailMap[x, y];
                    }
                    // Sum of every value read, used only for the log line.
                    totalFetches += detailMap[x, y];
                }
            }
        }

        completedFetch = true;
        Debug.Log("Completed fetch: " + totalFetches);
    }

    public float GetDetailAmount(float xCoord, float zCoord)
    {
        // Returns 0 until the merge has finished.
        if (!completedFetch)
        {
            return 0;
        }

        // World position to detail cell: a terrain at x 0, 1000 units wide with 1024 detail cells,
        // maps x 500 to cell 512.
        int xPos = (int)(((xCoord - terrainPos.x) / terrainData.size.x) * terrainData.detailWidth);
        int yPos = (int)(((zCoord - terrainPos.z) / terrainData.size.z) * terrainData.detailHeight);

        // The map is read with the z-derived index first; Clamp01 on an integer density gives 0
        // for none and 1 for any detail at all.
        return Mathf.Clamp01(totalDetailMap[yPos, xPos]);
    }
}
