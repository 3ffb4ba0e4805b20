using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Persists across scenes so cloud-loaded reward values survive scene loads.
/// </summary>
public class GameRewardsController : MonoBehaviour
{
	static GameRewardsController instance;
	public static GameRewardsController Instance {
		get {
			if (instance == null)
				instance = FindObjectOfType<GameRewardsController>();
			return instance;
		}
	}

	[Serializable]
	public class Reward{
		public string name;
		public int value;

		public Reward(string _name, int _value){
			name = _name;
			value = _value;
		}
	}

	[Header("Награды за действия. Подгружаются из облака.")]
	public bool loadFromCloud;
	public List<Reward> rewards;

	void Awake(){
		// A copy that comes with a later load of the scene gives way to the kept one.
		if (Instance != this) {
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}
}
