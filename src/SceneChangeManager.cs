/*
 * Loads the Outgame, Ingame and numbered map scenes, counting the changes and remembering the
 * previous scene's name. LoadMap keeps the "Ingame" and "Instances" objects alive across the map
 * load, and OnSceneLoaded then places both under a newly created "Ingame" root.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneChangeManager : MonoBehaviour {
	private static SceneChangeManager instance;
	public static SceneChangeManager Instance {
		get {
			if (instance == null)
				instance = FindObjectOfType<SceneChangeManager> ();
			return instance;
		}
	}

	private string previousSceneName = "";
	public string PreviousSceneName {
		get { return previousSceneName; }
	}

	private int numberOfSceneChanges;
	public int NumberOfSceneChanges {
		get { return numberOfSceneChanges; }
	}

	void Awake() {
		// This sits on the root of the managers, so they all outlive the scene changes.
		DontDestroyOnLoad(gameObject);
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	public void LoadOutGame(bool forceRestart = false, bool forceIncrementNumberOfChanges = false) {
		// The non-short-circuit | gives the same result as ||. A forced restart reloads Outgame
		// even when it is active, and it is counted only if forceIncrementNumberOfChanges is set.
		if (SceneManager.GetActiveScene ().name != "Outgame" | forceRestart) {
			if (!forceRestart | forceIncrementNumberOfChanges)
				numberOfSceneChanges++;
			PerformanceManager.Instance.ResetDPIAndFramerate ();
			previousSceneName = SceneManager.GetActiveScene ().name;
			SceneManager.LoadScene ("Outgame");
		}
	}

	public void LoadInGame() {
		if (SceneManager.GetActiveScene ().name != "Ingame") {
			numberOfSceneChanges++;
			previousSceneName = SceneManager.GetActiveScene ().name;
			SceneManager.LoadScene ("Ingame");
		}
	}

	public void LoadMap(int mapID) {
		if (SceneManager.GetActiveScene ().name == "Ingame") {
            DontDestroyOnLoad(GameObject.Find("Ingame"));
            DontDestroyOnLoad(GameObject.Find("Instances"));
            // D2 pads the id, so map 3 loads "Map_03".
            SceneManager.LoadScene("Map_" + mapID.ToString("D2"));
        }
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
		if (scene.name.Contains ("Map_")) {
			// The preserved object is found before the new one with the same name is created, so
			// the search cannot return the new root.
			GameObject preservedIngame = GameObject.Find ("Ingame");
			GameObject go = new GameObject ("Ingame");
            preservedIngame.transform.SetParent(go.transform, true);
			GameObject.Find ("Instances").transform.SetParent (go.transform, true);
		}
	}
}
