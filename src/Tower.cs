/*
 * Exposes the last awakened tower through a static field, holds four scene object references, and
 * pings the tutorial with TOWER_INIT on Start.
 */
using UnityEngine;
using Telsalia.Gram.Tower.Framework;

public class Tower : MonoBehaviour
{
	public static Tower instance;
	public GameObject disenchantObject;
	public GameObject enchantObject;
	public GameObject deckManagementObject;
	public GameObject battleObject;
	
	private void Awake()
	{
		instance = this;
	}
	
	private void Start()
	{
		TutorialManager.ping(TutorialManager.Ping.TOWER_INIT);
	}
	
	private void Update()
	{
		
	}
}
