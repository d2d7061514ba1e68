/*
 * Keeps one SecurityWrapperService alive across scene loads and forwards Unity's lifecycle calls
 * to it. The first instance to run Awake becomes the static Instance and creates the service;
 * later copies destroy their own GameObject before creating one.
 */
using Security;
using UnityEngine;

public class SecurityWrapperInitializer : MonoBehaviour
{
	static SecurityWrapperInitializer _instance;
	SecurityWrapperService _securityWrapperService;

	public static SecurityWrapperInitializer Instance { get { return _instance; } }

	public SecurityWrapperService WrapperInstance { get { return _securityWrapperService; } }


	
	void Awake()
	{
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}

		DontDestroyOnLoad(gameObject);
		_instance = this;

		_securityWrapperService = new SecurityWrapperService();
	}

	void OnEnable()
	{
		// A duplicate marked for destruction still receives OnEnable in the same frame because
		// Destroy takes effect later. Its service is null, so these guards make its hooks do
		// nothing.
		if (_securityWrapperService == null)
			return;

		_securityWrapperService.OnEnable();
	}


	void Start()
	{

		if (_securityWrapperService == null)
			return;

		_securityWrapperService.Start();
	}


	void Update()
	{
		if (_securityWrapperService == null)
			return;

		_securityWrapperService.Update();
	}

	void OnDisable()
	{
		if (_securityWrapperService == null)
			return;


		_securityWrapperService.OnDisable();
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if (_securityWrapperService == null)
			return;

		_securityWrapperService.OnApplicationPause(pauseStatus);
	}
}
