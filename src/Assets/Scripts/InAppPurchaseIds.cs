public class InAppPurchaseIds
{
	static InAppPurchaseIds m_shared = null;
	
	// Product ids of the non-consumable purchases; a bought one is recorded as a PlayerPrefs flag under its id
	string[] m_nonConsumableIds = { "com.example.candycubes.removeads" };
	
	public static InAppPurchaseIds GetShared( )
	{
		if( m_shared == null )
		{
			m_shared = new InAppPurchaseIds( );
		}
		return m_shared;
	}
	
	public string GetNonConsumableInAppPurchaseIdAtIndex( int index )
	{
		return m_nonConsumableIds[ index ];
	}
}
