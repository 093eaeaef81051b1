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
			// After this type's instance is destroyed this stays true for the type, so Instance
			// returns null instead of building a new object during shutdown.
			if (applicationIsQuitting) {
				return null;
			}

			if (_instance == null) {
				_instance = FindObjectOfType(typeof(T)) as T;
				lock (_lock) {
					if (_instance == null) {
						Debug.Log ("No instance of " + typeof(T) + ", a temporary one is created.");
						// Its Awake, run as the component is added, has already called Init.
						_instance = new GameObject ("Temp Instance of " + typeof(T), typeof(T)).GetComponent<T>();
					} else {
						// One found in the scene before its Awake is initialised here; its Awake
						// then keeps it without a second Init.
						_instance.Init ();
					}
				}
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
		// first stays; the copy that Instance already returned stays.
		if(_instance == null) {
			DontDestroyOnLoad(gameObject);
			_instance = this as T;
			_instance.Init ();
			Debug.Log (gameObject.name+" is created");
		} else if (_instance != this) {
			Debug.Log (gameObject.name+" destroyed");
			Destroy (gameObject);
		} else {
			DontDestroyOnLoad(gameObject);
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
		// Only the instance itself sets the flag; a duplicate destroyed in Awake leaves it.
		if (_instance == this) {
			applicationIsQuitting = true;
		}
	}
}
