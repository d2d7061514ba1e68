using UnityEngine;

/// <summary>
/// Both Unity messages are empty, so the component adds no behaviour.
/// </summary>
public class WindView : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
