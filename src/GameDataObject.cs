/*
 * Asset wrapping a loaded TGDatacontainer and answering lookups by tank id, order number and shop
 * entry; each search is a linear scan over the arrays in data.
 */
using UnityEngine;
using System.Collections.Generic;

using TGDataCommon;

public class GameDataObject : ScriptableObject 
{
    public TGDatacontainer data = null;
    public List<string> dummyName;

    public List<string> gameSettingKey;
    public List<int> gameSettingValue;

    public TankData[] getTankData
    {
        get { return data.tankData; }
    }

    public TankData GetTankRecord( string id )
    {
        TankData tankData = null;

        // An empty array returns null; the scan has no break, so with duplicate ids the last match
        // wins.
        int cnt = data.tankData.Length;

        if ( 1 > cnt )
        {
            Debug.LogError( "GameDataObejct::GetTankRecord() [ data.tankData == NULL ]" );
            return null;
        }

        for ( int i = 0; i < cnt; ++i )
        {
            if ( data.tankData[ i ].id == id )
            {
                tankData = data.tankData[ i ];
            }
            else
            {
                // NOP
            }
        }

        if ( null == tankData )
        {
            Debug.LogError( "GameDataObejct::GetTankRecord() [ NotFound Data " + id + " ]" );
            // An unknown id falls back to the first record rather than returning null.
            tankData = data.tankData[ 0 ];
        }

        return tankData;
    }

	public TankData GetTankRecordByOrderID( int orderID )
	{
		TankData tankData = null;

		int cnt = data.tankData.Length;

		if (1 > cnt)
		{
			Debug.LogError("GameDataObejct::GetTankRecordByOrderID() [ data.tankData == NULL ]");
			return null;
		}

		for (int i = 0; i < cnt; ++i)
		{
			// Only "normal" type tanks match; as above the last match wins, and a miss returns
			// null with just a warning.
			if (data.tankData[i].order == orderID && data.tankData[ i ].t_type == "normal")
			{
				tankData = data.tankData[i];
			}
			else
			{
				// NOP
			}
		}

		if (null == tankData)
		{
			Debug.LogWarning("GameDataObejct::GetTankRecordByOrderID() [ NotFound Data " + orderID + " ]");
		}

		return tankData;
	}


    public ShopData GetShopDataByTankID( string tankID )
    {
        foreach ( ShopData shopData in data.shopData )
        {
            // The first match wins here, unlike the tank lookups.
            if ( shopData.data_id == tankID )
                return shopData;
        }

        return null;
    }

    public ShopData GetPackageShopData( int tankIdx )
    {
        // tankIdx is a position in tankData, not an id, and out of range throws; the package value
        // is compared as a string against data_id.
        TankData tankData = data.tankData[ tankIdx ];
        foreach ( ShopData shopData in data.shopData )
        {
            if ( shopData.data_id == tankData.package.ToString() )
                return shopData;
        }


        return null;
    }

}
