/*
 * Shows this continue button only outside build scene 0 and only with a network connection;
 * otherwise its game object is hidden. While shown, it listens to the RewardedVideo's onShow and
 * resurrects through GameManager when the reward type is 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using eslrqLhtkPv4284Nm5090X2391;

public class CheckContinueButton:MonoBehaviour{
    public ShopItem DeadAnimalImage;

	RewardedVideo reward;
	bool isActive;

	void OnEnable(){
		isActive = false;
        if(SceneManager.GetActiveScene().buildIndex != 0 && 
            Application.internetReachability != NetworkReachability.NotReachable){
			isActive = true;
			reward = GetComponent<RewardedVideo>();
			if(reward)
				reward.onShow.AddListener(Resurrect);
		}
        if (DeadAnimalImage != null) {
            DeadAnimalImage.OnStart();
        }
        // Deactivating here runs OnDisable at once, which removes any listener held in reward.
        gameObject.SetActive(isActive);
	}

	void OnDisable(){
		if(reward)
			reward.onShow.RemoveListener(Resurrect);
	}

	void Resurrect(){
		// Only reward type 1 leads to a resurrection; other reward types are ignored.
		if(isActive && GameManager.Instance != null)
			if(reward.rewardType == 1)
				GameManager.Instance.Resurrect();
	}
}
