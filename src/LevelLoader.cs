using UnityEngine;

public class LevelLoader : MonoBehaviour {
	public GameObject[] levels;
	public GameObject[] veichles;

	void Awake(){
		// Enables level objects 0 through LevelID; levels needs five entries.
		for(int i = 0;i <= 4;i++){
			if(i <= PlayerPrefs.GetInt("LevelID")){
				levels [i].SetActive (true);
			}
		}
		veichles [PlayerPrefs.GetInt ("carSelectedNo")].SetActive (true);
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
