/*
 * Packs a list of textures into one square atlas texture from the editor by ticking boolean flags.
 * Update treats calculateSize, makeNow and trimTextureArray as one-shot buttons and clears each
 * one before running its action. When newFileName is set, MakeNewMap writes the atlas as a PNG
 * under Application.dataPath. It also writes a text file with one line per texture, giving that
 * texture's packed rectangle.
 */
using UnityEngine;
using System.IO;

[ExecuteInEditMode]
[RequireComponent(typeof(HUIMeshGenerator))]
public class AtlasMaker : MonoBehaviour {
	public int padding = 2;
	public int size = 512;
	public bool noLongerReadable = true;

	public Texture2D[] textures;
	public string newFileName;
	public bool calculateSize;
	public bool trimTextureArray;
	public bool makeNow;
	
	public int area;
	public int widthRecommanded;
	public Texture2D newTexture;
	public Rect[] newRects;

	public AtlasMaker() {
	}

	void Start() {
		calculateSize = false;
		makeNow = false;
	}

	// Update is called once per frame
	void Update () {
		if( calculateSize ) {
			calculateSize = false;
			CalculateSize();
		}
		if( makeNow ) {
			makeNow = false;
			MakeNewMap();
		}
		if( trimTextureArray ) {
			trimTextureArray = false;
			TrimTextureArray();
		}
	}

	/// <summary>
	/// Drops null entries while keeping the remaining textures in their order.
	/// </summary>
	public void TrimTextureArray() {
		int count = 0;
		for( int i = 0; i < textures.Length; i++ ) {
			if( textures[i] != null ) {
				count++;
			}
		}
		Texture2D[] temp = new Texture2D[ count ];
		int numTmp = 0;
		for( int i = 0; i < textures.Length; i++ ) {
			if( textures[i] != null ) {
				temp[ numTmp++ ] = textures[i];
			}
		}
		textures = temp;
	}

	public void CalculateSize () {
		area = 0;
		for( int i = 0; i < textures.Length; i++ ) {
			if( textures[i] != null ) {
				area += textures[i].width * textures[i].height;
			}
		}
		// The square root of the total pixel count, with padding ignored: two 256x256 textures
		// give an area of 131072 and a width of 362.
		widthRecommanded = (int)Mathf.Sqrt( area );
	}


	public void MakeNewMap () {
		newTexture = new Texture2D( size, size );
		// PackTextures returns one rect per input texture, in input order, in 0 to 1 atlas units;
		// size caps the atlas dimensions.
		newRects = newTexture.PackTextures( textures, padding, size, noLongerReadable );
		
		if( newFileName.Length > 0 ) {
			byte[] bytes = newTexture.EncodeToPNG();
			string filePath = Application.dataPath + "/" + newFileName;
			if( !filePath.EndsWith( ".PNG" ) && !filePath.EndsWith( ".png" ) ) {
				filePath += ".png";
			}
			Debug.Log ( "FILE WRITE : " + filePath );
			if( File.Exists( filePath ) ) {
				File.Delete( filePath );
			}
			// CreateNew can succeed here because any existing file was deleted just above.
			FileStream fs = File.Open( filePath, FileMode.CreateNew, FileAccess.Write, FileShare.None );
			fs.Write( bytes, 0, bytes.Length );
			fs.Flush();
			fs.Close();
			
			// Built again from newFileName, so "atlas" gives "atlas.txt" while "atlas.png" gives
			// "atlas.png.txt".
			filePath = Application.dataPath + "/" + newFileName;
			filePath += ".txt";
			Debug.Log ( "UV TEXT FILE WRITE : " + filePath );
			if( File.Exists( filePath ) ) {
				File.Delete( filePath );
			}
			StreamWriter sw = File.CreateText( filePath );
			for( int i = 0; i < newRects.Length; i++ ) {
				// Each line gives the texture name, "[:::]", its original width and height, then
				// the rect's x, y, width and height.
				string str = textures[i].name + "[:::]" + textures[i].width + " " + textures[i].height + " " + 
					     newRects[i].x + " " + newRects[i].y + " " + newRects[i].width + " " + newRects[i].height;
				sw.WriteLine( str );
			}
			sw.Flush();
			sw.Close();
		}
	}
} 
