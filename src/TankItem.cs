/*
 * Sets up one map item from a network message or an AddItemData record, then shows the mesh for
 * its type, scales pizza by value and lays the item onto the ground below.
 */
using System;
using UnityEngine;
using Lean;

public class TankItem : MonoBehaviour {

    public Transform thisTransform;
    public uint uid;
    public uint gridid;
    public uint value;
    public TGDataCommon.ItemType itemType;
    public GameObject itemMesh;
    public GameObject[] items;
    private Vector3 newPos = Vector3.zero;

    public void NetRead(ref Lidgren.Network.NetIncomingMessage incmsg)
    {
        uid = incmsg.ReadUInt32();
        gridid = incmsg.ReadUInt32();
        itemType = (TGDataCommon.ItemType)incmsg.ReadByte();
        newPos.x = incmsg.ReadFloat ();
        newPos.z = incmsg.ReadFloat ();
        // Reads only 11 bits, so the value lies in 0 to 2047; height is not sent and is set in
        // UpdateItem.
        value = incmsg.ReadUInt32 (11);

        UpdateItem ();
    }

    public void DataSet(AddItemData data)
    {
        uid = data.uid;
        gridid = data.gridid;
        itemType = data.itemType;
        newPos.x = data.x;
        newPos.z = data.y;
        newPos.y = 0.01f;
        value = data.value;
        UpdateItem();
    }

    public uint GetUID(){
        // Grid id goes above bit 16 and uid fills the low bits, e.g. gridid 3, uid 5 gives
        // 0x30005.
        return (gridid << 16) | uid;
    }

	void UpdateItem(){
        items[0].SetActive(false);	//pizza
		items[1].SetActive(false);
		items[2].SetActive(false);
		if (itemType == TGDataCommon.ItemType.PIZZA || itemType == TGDataCommon.ItemType.PIZZA_BIG) {
			itemMesh.SetActive(false);
            items[0].SetActive(true);
            // Pizza scale runs from 1 to 4: value 10 or less gives 1, 110 gives 2.5, 210 or more
            // gives 4.
            float s = Mathf.Clamp(Convert.ToInt32 (value)-10, 0, 200) / 200f * 3f + 1f;
			items[0].transform.localScale = Vector3.one * s;
		}
		if (itemType == TGDataCommon.ItemType.GIFTBOX_Class1) {
			itemMesh.SetActive(true);
			items[1].SetActive(true);
		}
		if (itemType == TGDataCommon.ItemType.GIFTBOX_Class2) {
			itemMesh.SetActive(true);
			items[2].SetActive(true);
		}
        if (itemType == TGDataCommon.ItemType.GIFTBOX_Class3)
        {
            itemMesh.SetActive(true);
			items[2].SetActive(true);
        }
        newPos.y = 0.01f;
        thisTransform.position = newPos;
        UpdatePosition();
    }

    void UpdatePosition()
    {
        Vector3 worldPos = new Vector3();

        RaycastHit hit;
        // Casts from one unit above, two units down, against layer 8 only; on a miss the item
        // stays at height 0.01.
        if (Physics.Raycast(thisTransform.position + Vector3.up, Vector3.down, out hit, 2f, 256))
        {
            worldPos = thisTransform.position;
            worldPos.y = hit.point.y+0.01f;
            thisTransform.position = worldPos;
           
            // The look direction reduces to the current forward, so heading is kept while up
            // follows the ground normal.
            thisTransform.rotation = Quaternion.LookRotation(thisTransform.position + thisTransform.forward - thisTransform.position, hit.normal);
        }
    }
}
