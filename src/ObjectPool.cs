using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reuses inactive instances of one prefab so that nothing is instantiated again. Prefab must be
/// set before the first Instanciate on an empty pool.
/// </summary>
public class ObjectPool : MonoBehaviour {

	private GameObject m_prefab;
	private Queue<GameObject> pool;
	
	public void Awake(){
		pool=new Queue<GameObject>();
	}
	
	//Instantiate a new gameobject
	public GameObject Instanciate(Vector3 vPosition,Quaternion rotation)
	{
		GameObject instance;
		if(pool.Count<1)
		{
			instance=Object.Instantiate(m_prefab , vPosition , rotation) as GameObject;			
		}
		else
		{
			instance=pool.Dequeue();
			// Detaches from the pool so the object no longer moves with the pool's transform.
			instance.transform.parent=null;
			instance.transform.position=vPosition;
			instance.transform.rotation=rotation;
			instance.SetActive(true);
		}
		
		return instance;
	}
	
	//Recycles the gameobject
	public void Recycle(GameObject obj)
	{
		// Parents the object under the pool while it is inactive. Recycling the same object twice
		// enqueues it twice.
		obj.SetActive(false);
		obj.transform.parent=this.gameObject.transform;
		pool.Enqueue(obj);
	}
	
	//Return the prefab of the objectpool
	public GameObject Prefab
	{
		get
		{
			return m_prefab;
		}
		set
		{
			m_prefab=value;
		}
	}
	
	//Return the number of items on the queue
	public int Count
	{
		get
		{
			return pool.Count;
		}
	}
}
