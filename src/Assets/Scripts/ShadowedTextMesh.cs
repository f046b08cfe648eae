/*
 * Keeps a front text mesh and its shadow copy showing the same string.
 */
using UnityEngine;

public class ShadowedTextMesh : MonoBehaviour
{
	public TextMesh	m_frontTextMesh = null;
	public TextMesh	m_shadowTextMesh = null;
	
	public void SetText( string text )
	{
		m_frontTextMesh.text = text;
		m_shadowTextMesh.text = text;
	}
}
