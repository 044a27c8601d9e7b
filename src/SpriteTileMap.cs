/*
 * Checks at Start that the normal tile character is exactly one character and logs an error
 * otherwise. It then calls loadTileMap once and disables itself. loadTileMap assembles a grid
 * string of eight five-character rows.
 */
using UnityEngine;

public class SpriteTileMap : MonoBehaviour
{
	public const char 	EMPTY = '0';

	public Vector2 		_tileDimensions;
	public string 		_normalTileChar = "1";
	public string		_tileMapName;

	private Sprite[]	_sprites;

	private void Start()
	{
		if(_normalTileChar.Length != 1)
		{
			Debug.LogError("Normal Tile Char variable should only be a single character!");
		}
		loadTileMap();
		enabled = false;
	}

	public void loadTileMap()
	{
		string tileString = string.Empty;
		tileString += "01000";
		tileString += "01000";
		tileString += "01011";
		tileString += "01010";
		tileString += "01010";
		tileString += "01010";
		tileString += "01110";
		tileString += "00000";
	}
}
