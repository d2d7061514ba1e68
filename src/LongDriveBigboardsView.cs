/*
 * Loads the long-drive bigboards prefab from Resources and places it at its serialized position on
 * Start.
 */
using UnityEngine;

public class LongDriveBigboardsView : MonoBehaviour
{
	private const string PrefabPath = "LongDrive/LongDriveChallengeBigboards";
	[SerializeField] private Vector3 _initPosition;

	public static LongDriveBigboardsView Create()
	{
		GameObject go = Instantiate(Resources.Load<GameObject>(PrefabPath));
		return go.GetComponent<LongDriveBigboardsView>();
	}

	public void DestroyView()
	{
		Destroy(gameObject);
	}

	private void Start()
	{
		transform.position = _initPosition;
	}
}
