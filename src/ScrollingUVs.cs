/*
 * Scrolls a texture offset on one of the renderer's materials at a constant rate per second.
 */
using UnityEngine;

public class ScrollingUVs : MonoBehaviour
{
	public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
	public string textureName = "_MainTex";
	public int materialIndex;

	Vector2 uvOffset = Vector2.zero; 

	void LateUpdate() 
	{
		// The offset keeps advancing while the renderer is disabled, so scrolling resumes where it
		// would have been.
		uvOffset += ( uvAnimationRate * Time.deltaTime );
		if( GetComponent<Renderer>().enabled )
		{
			GetComponent<Renderer>().materials[ materialIndex ].SetTextureOffset( textureName, uvOffset );
		}
	}
}
