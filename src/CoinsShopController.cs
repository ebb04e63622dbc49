using UnityEngine;

/// <summary>
/// The coin shop: three coin packs (store products p0, p1, p2) and remove-ads (ra). Its buttons
/// call GameStateController's BtnCoins1/2/3Pressed, BtnRemoveAdsPressed and
/// BtnRestorePurchasesPressed.
/// </summary>
public class CoinsShopController : MonoBehaviour {

	/// <summary>
	/// Per pack, in order: the coins it gives (NumberController), its price (LabelController) and
	/// its buy button.
	/// </summary>
	[SerializeField] private GameObject[] packCoins;
	[SerializeField] private GameObject[] packPrices;
	[SerializeField] private GameObject[] packButtons;
	[SerializeField] private GameObject removeAdsRow;
	[SerializeField] private GameObject lblRemoveAdsPrice;

	private static readonly string[] packCoinsKeys = { RSettings.CoinsPack1, RSettings.CoinsPack2, RSettings.CoinsPack3 };

	public void Show(bool animated) {
		gameObject.SetActive(true);

		for (int i = 0; i < packCoinsKeys.Length; i++) {
			packCoins[i].GetComponent<NumberController>().value = RSettings.GetInt(packCoinsKeys[i]);
			SetPrice(packPrices[i], "p" + i);
		}

		removeAdsRow.SetActive(!DataManager.Instance.removeAdsPurchased);
		if (removeAdsRow.activeSelf)
			SetPrice(lblRemoveAdsPrice, "ra");

		GetComponent<BaseMenuController>().Show(animated, 0.2f);
	}

	/// <summary>
	/// -1 (remove-ads bought) hides the remove-ads row; a pack index bursts coins at its button.
	/// </summary>
	public void UpdateContentAfterPurchase(int pack) {
		if (pack < 0)
			removeAdsRow.SetActive(false);
		else
			GameStateController.instance.GenerateBang(false, packButtons[pack].GetComponent<RectTransform>().anchoredPosition);
	}

	/// <summary>
	/// The store's price, or "buy" when it gives none.
	/// </summary>
	private void SetPrice(GameObject label, string suffix) {
		string price = DataManager.Instance.ProductCost(suffix);
		label.GetComponent<LabelController>().SetTextKeyAndParameters("{0}", new object[]{ price == null ? "buy" : price });
	}
}
