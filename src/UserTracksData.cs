/*
 * Holds a grid of cells, with their mesh and track indices, plus the textures and materials used
 * for user tracks; it can fade all the materials at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class UserTracksData
{
	public CellInfo[,] cellArray;
	public int CellSize = 30;
	
	public List<Texture2D> textures = new List<Texture2D>();
	public List<Material> materials = new List<Material>();
	
	public void SetMaterialsAlpha(float alpha)
	{
		foreach (var material in materials)
		{
			// Writes the inverse: alpha 0.25 sets _Alpha to 0.75 on every material.
			material.SetFloat("_Alpha", 1-alpha);
		}
	}
}

[System.Serializable]
public partial class CellInfo
{
	public int x;
	public int y;
	public int width;
	public int height;
	public int meshIndex;
	public int trackIndex;

	public CellInfo (int x, int y, int width, int height)
	{
		this.x = x;
		this.y = y;
		this.width = width;
		this.height = height;
		// Uses integer division, so a width of 5 gives an offset of 2 and the center rounds down.
		center = new Vector2(x + width/2, y + height/2);
	}
}
