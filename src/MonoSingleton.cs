using UnityEngine;

/// <summary>
/// Generic base giving each manager type T one shared instance that survives scene loads; T must
/// derive from this class.
/// </summary>
public abstract class MonoSingleton<T>: MonoBehaviour where T : MonoSingleton<T> {  
	private static object _lock = new object();

	private static bool applicationIsQuitting = false;

	private static T _instance;

	protected MonoSingleton() {}

	public static T Instance {
		get {
			// After any singleton is destroyed this stays true for every type, so Instance returns
			// null instead of building a new object during shutdown.
			if (applicationIsQuitting) {
				return null;
			}

			if (_instance == null) {
				_instance = FindObjectOfType(typeof(T)) as T;
				lock (_lock) {
					if (_instance == null) {
						Debug.Log ("No instance of " + typeof(T) + ", a temporary one is created.");
						_instance = new GameObject ("Temp Instance of " + typeof(T), typeof(T)).GetComponent<T>();
					}
				}
				// Init runs once per lookup that finds or creates the instance, including one
				// found in the scene whose Awake may also call Init.
				_instance.Init ();
			}

			return _instance;
		}
	}
	public static T GetInstance ()
	{
		return Instance as T; 
	}
	private void Awake()
	{
		// A second copy loaded later, such as from reloading a scene, destroys itself so only the
		// first stays.
		if(_instance == null) {
			DontDestroyOnLoad(gameObject);
			_instance = this as T;
			_instance.Init ();
			Debug.Log (gameObject.name+" is created");
		} else {
			Debug.Log (gameObject.name+" destroyed");
			Destroy (gameObject);
		}
	}

	public virtual void Init(){
	}
	/// <summary>
	/// When Unity quits, it destroys objects in a random order.
	/// In principle, a Singleton is only destroyed when application quits.
	/// If any script calls Instance after it have been destroyed, 
	///   it will create a buggy ghost object that will stay on the Editor scene
	///   even after stopping playing the Application. Really bad!
	/// So, this was made to be sure we're not creating that buggy ghost object.
	/// </summary>
	public void OnDestroy () {
		// The flag is static and shared, so even a duplicate destroyed in Awake sets it and later
		// Instance calls return null.
		applicationIsQuitting = true;
	}
}
