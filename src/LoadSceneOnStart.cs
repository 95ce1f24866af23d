/*
 * Replaces the current scene with the one named in SceneToLoad as soon as this object starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneOnStart : MonoBehaviour
{
	public string SceneToLoad;

	void Start () {
		SceneManager.LoadScene(SceneToLoad);
	}
}
