/*
 * Pulls balance values through SheetReader from the sheet identified by GameManager.balanceSheetId
 * and writes them into food prefabs, GameManager money settings and the rewards list. LoadData
 * returns at once when there is no sheet id. Otherwise it reads the Food tab when
 * loadFoodParameters is set, then ShopParameters, then hands off to LoadGameRewards if
 * GameRewardsController asks for cloud loading. A null tab skips its step.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using eslrqLhtkPv4284Nm5090X2391;

[Serializable]
public class BaseCloudData{
	public string name;
	public int value;
}

public class CloudHelper:MonoBehaviour{
	private static CloudHelper instance;
	public static CloudHelper Instance {
		get {
			if (instance == null)
				instance = FindObjectOfType<CloudHelper>();
			return instance;
		}
	}

	[Serializable]
	public class FoodCloudData{
		public string name;
		public float health;
		public float satiety;
		public bool isSpecial;
	}

	[Header("Подгрузка значений еды из облака в префабы. Меняет префабы!")]
	public bool loadFoodParameters;
	public List<Food> foodPrefabs;

	public void LoadData(){
		if(GameManager.balanceSheetId == null) return;

		if(loadFoodParameters){
			FoodCloudData[] foodSheet = SheetReader.ReadSheet<FoodCloudData>(GameManager.balanceSheetId, "Food");
			if(foodSheet != null)
				foreach(FoodCloudData food in foodSheet){
					// Rows match by exact GameObject name; food rows with no matching prefab are
					// skipped. The values are written straight into the referenced Food
					// components.
					Food local = foodPrefabs.Find(o => o.name.Equals(food.name));
					if(local != null){
						local.healthRestore = food.health;
						local.satietyRestore = food.satiety;
						local.isSpecial = food.isSpecial;
					}
				}
		}

		BaseCloudData[] shopSheet = SheetReader.ReadSheet<BaseCloudData>(GameManager.balanceSheetId, "ShopParameters");
		if(shopSheet != null){
			List<BaseCloudData> shopCloudData = new List<BaseCloudData>(shopSheet);
			if(shopCloudData != null){
				// The REWARD row sets the standard reward on every load.
				BaseCloudData moneyReward = shopCloudData.Find(o => o.name.Equals("REWARD"));
				if(moneyReward != null)
					GameManager.Instance.standartReward = moneyReward.value;

			int isReadedAmazonCloud = 0;

			// The readAmazon flag makes the AMAZON start money apply once per device: after it is
			// stored as 1, later loads skip that row.
			if (PlayerPrefs.HasKey("readAmazon"))
			   isReadedAmazonCloud = PlayerPrefs.GetInt("readAmazon");

				BaseCloudData amazonVersionMoneyReward = shopCloudData.Find(o => o.name.Equals("AMAZON"));
				if(amazonVersionMoneyReward != null && isReadedAmazonCloud == 0)
				{
					PlayerPrefs.SetInt("readAmazon", 1);
					GameManager.Instance.paidVersionStartMoney = amazonVersionMoneyReward.value;
					PlayerPrefs.Save();
				}
			}
		}

		if(GameRewardsController.Instance.loadFromCloud){
			LoadGameRewards();
		}
	}

	public void LoadGameRewards(){
		BaseCloudData[] sheet = SheetReader.ReadSheet<BaseCloudData>(GameManager.balanceSheetId, "Rewards");
		if(sheet != null){
			List<GameRewardsController.Reward> rewards = GameRewardsController.Instance.rewards;
			foreach(BaseCloudData reward in sheet){
				// A known name gets its value overwritten, and an unknown name is appended, so the
				// sheet can extend the list.
				GameRewardsController.Reward local = rewards.Find(o => o.name.Equals(reward.name));
				if(local != null){
					local.value = reward.value;
				} else rewards.Add(new GameRewardsController.Reward(reward.name, reward.value));
			}
		}
	}
}
