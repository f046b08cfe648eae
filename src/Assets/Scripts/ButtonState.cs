using UnityEngine;

public class ButtonState : MonoBehaviour
{
	public bool			m_bPressed = false;
	public Texture2D	m_texture1;
	public Texture2D	m_texture2;
	
	int					m_state = 1;
	
	// Pressed, a button shows its second texture
	public void TouchDown( )
	{
		m_bPressed = true;
		renderer.material.mainTexture = m_texture2;
	}
	
	public void TouchUp( )
	{
		m_bPressed = false;
		SetState( m_state );
	}
	
	// 1 shows the first texture, 2 the second (the sound button's off and on)
	public void SetState( int state )
	{
		m_state = state;
		renderer.material.mainTexture = ( state == 2 ) ? m_texture2 : m_texture1;
	}
}
