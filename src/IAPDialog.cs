/*
 * Lists the in-app purchase products from IAPManager in a two-column grid and starts purchases.
 * The full-version product is left out once the game is already full version. When the list is
 * empty, a loading animation runs until didInitProducts reports that products arrived, and a
 * successful load re-shows the dialog to fill the grid. A click highlights the tile, finds the
 * product by the id stored in its button text, and on confirmation asks IAPManager to buy it. The
 * result comes back through didPurchaseProduct, which grants the full version or gems, saves, and
 * gives feedback; a null product is reported as a failed purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class IAPDialog : MyDialog {
	
	private IAPProduct	selectedProduct = null;
	private GameObject	selectedBlock = null;
	private Color		blockColor;
	/// <summary>
	/// Tint applied to the clicked tile while the confirmation is open.
	/// </summary>
	private Color		selectedBlockColor = new Color32 (255, 208, 210, 255);
	
	
	protected override void Awake () {
		base.Awake ();
		
		templateBlock.SetActive (false);
	}
	
	protected override void Start () {
		base.Start ();
		
		// title
		string str_title = Utils.getString ("S_IAP_DLG_TITLE");
		Utils.changeText(lblTitle, str_title);
		
	}

	public override bool show(AnimationMode mode=AnimationMode.Slide, bool bPlaySoundEffect=true) {
		if(base.show (mode, bPlaySoundEffect)) {
			// The panel is cleared on every show, so a later show from didInitProducts rebuilds
			// the grid instead of duplicating it.
			Utils.removeAllChildren(displayPanel);
			List<IAPProduct> products = IAPManager.instance.getProducts();
			float resultHeight = this.initProducts(products);
			// if the product list is empty, then show loading animation.
			if(products == null || products.Count == 0) {
				// This loading animation is hidden again by hide or by didInitProducts.
				this.scene.showLoadingAnim(1f);
			}
			// update scroll rect height
			RectTransform save_rt = displayPanel.GetComponent<RectTransform>();
			save_rt.sizeDelta = new Vector2(save_rt.sizeDelta.x, resultHeight);
			displayPanel.transform.localPosition = new Vector2(0, 0);
			return true;
		}
		return false;
	}
	
	public override bool hide(AnimationMode mode=AnimationMode.Unknow, bool bPlaySoundEffect=true) {
		this.scene.hideLoadingAnim();
		return base.hide (mode, bPlaySoundEffect);
	}
	
	/// <summary>
	/// Lays out tiles and returns the grid height; it does not clear the panel, so show does that
	/// first.
	/// </summary>
	public float initProducts(List<IAPProduct> products) {
		float resultHeight = 0;
		float space = 10;
		int index = 0;
		Vector2 size = templateBlock.GetSize();
		
		if(products != null) {
			// iterate product array
			foreach(IAPProduct product in products) {
				if(product.isFullVersionProduct() && GameData.instance.bFullVersion) {
					// A skipped product does not advance index, so it leaves no gap in the grid.
					continue;
				}
				// calculate the drawing position
				float new_x = 0;
				float new_y = 0;
				// Even indices go in the left column, odd in the right, and index / 2 is the row.
				// Example: tile 200x150 with space 10 gives index 0 at (0,0), 1 at (210,0), 2 at
				// (0,-160).
				new_x = index % 2 == 0? 0: size.x + space;
				new_y = (index / 2) * -(size.y + space);
				
				// create a new block
				GameObject block = (GameObject) GameObject.Instantiate(templateBlock);
				block.transform.SetParent(displayPanel.transform);					// set parent
				block.transform.localScale = new Vector2(1f, 1f);					// set scale
				block.transform.localPosition = new Vector2(new_x, new_y);			// set position
				
				// enable the block
				block.SetActive(true);
				
				// update button
				Transform tfButton = block.transform.Find("Button");
				// The button text carries the product id, which doClickProduct uses to look the
				// product up.
				Utils.changeText(tfButton, product.id);
				
				// update image
				Transform tfImage = block.transform.Find("Image");
				string iconId = null;
				if(product.isGemProduct()) {
					int gemIndex = product.getGemProductIndex();
					block.name = "Product Gem "+gemIndex;
					// Gem tiles take their icon name from the gem index, for example index 2 gives
					// "iap_product_gem_2".
					iconId = "iap_product_gem_"+gemIndex;
				} else if(product.isFullVersionProduct()) {
					block.name = "Product Full Version";
					iconId = "iap_product_full_version";
				}
				Sprite sprite = Utils.getSpriteFromSheet(iconId);
				Utils.changeImage(tfImage, sprite);
				
				// update title
				Transform tfTitle = block.transform.Find("Title");
				Utils.changeText(tfTitle, product.title);
				
				// update price
				Transform tfPrice = block.transform.Find("Price");
				Utils.changeText(tfPrice, product.getBeautifulPriceString());
				
				// update number
				Transform tfNum = block.transform.Find("Number");
				Utils.changeText(tfNum, product.amount.ToString());
				
				// update specific ui
				if(product.isFullVersionProduct()) {
					// The full-version tile has no amount to show, so the number is hidden and the
					// icon is enlarged to 160x160 and raised 15 units.
					tfNum.gameObject.SetActive(false);
					tfImage.SetSize(new Vector2(160, 160));
					Vector3 pos = tfImage.transform.localPosition;
					pos.y += 15;
					tfImage.transform.localPosition = pos;
				}
				
				// update total height
				resultHeight = -new_y + size.y;
				
				// update index
				index += 1;
			}
		}
		
		return resultHeight;
	}
	
	public void doClickProduct() {
		GameObject go = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
		if(go != null) {
			// get owner block
			GameObject ownerBlock = go.transform.parent.gameObject;
			// Saves the tile's current color so confirmedPurchase or cancelPurchase can restore
			// it.
			if(ownerBlock != null) {
				// save block data
				this.selectedBlock = ownerBlock;
				Image img = ownerBlock.GetComponent<Image>();
				this.blockColor = img.color;
				img.color = this.selectedBlockColor;
			}
			
			// get text
			Text btn = go.GetComponent<Text>();
			if(btn != null) {
				string text = btn.text;
				// get product 
				this.selectedProduct = IAPManager.instance.getProductById(text);
				
				// make sure product is not null
				if(this.selectedProduct != null) {
					// confirm
					string message = Utils.getString("S_CONFIRM_PURCHASE_PRODUCT", selectedProduct.title);
					scene.confirm(
						message,								// message
						this.confirmedPurchase,					// confrim callback
						this.cancelPurchase);					// cancel callback

				} else {
					Utils.logWarning("cannot find the selected product");
				}
			} else {
				Utils.logWarning("there is no text component");
			}
		} else {
			Utils.logWarning("there is no selected game object");
		}
	}
	
	private void confirmedPurchase() {
		// call IAPManager to buy product
		if(this.selectedProduct != null) {
			// Only starts the purchase; its outcome arrives later through didPurchaseProduct.
			IAPManager.instance.BuyProductID(selectedProduct.id);
			
			// reset variables
			this.selectedProduct = null;
		} else {
			Utils.logWarning("there is no selected product.");
		}
		
		// The highlight is cleared as soon as the purchase is requested, not when it completes.
		if(this.selectedBlock != null) {
			// restore block data
			Image img = this.selectedBlock.GetComponent<Image>();
			img.color = this.blockColor;
			this.selectedBlock = null;
		}
	}
	
	private void cancelPurchase() {
		if(this.selectedBlock != null) {
			// restore block data
			Image img = this.selectedBlock.GetComponent<Image>();
			img.color = this.blockColor;
			this.selectedBlock = null;
		}
	}
	
	public void didInitProducts(bool result) {
		// Re-shows at once only if the dialog is visible, so that loaded products appear; the
		// loading animation is hidden in either case.
		if(result && isVisible ()) {
			this.show(AnimationMode.Immediately);
		}
		// hide loading anim
		this.scene.hideLoadingAnim();
	}
	
	public void didPurchaseProduct(IAPProduct product) {
		Utils.delayProcess (0.1f, delegate() {
			if(product != null) {
				if(product.isFullVersionProduct()) {
					// Ownership is saved immediately, and the saving mask is shown on the current
					// scene.
					GameData.instance.bFullVersion = true;
					GameData.save();
					Singleton<GameManager>.Instance.getCurrScene().showSavingMask(true);
					
					// play sound effect
					SoundManager.play("promotion");
					// play fireworks
					MarketScene.Instance.playFireworks(4);
					
					// hide
					this.hide(AnimationMode.Unknow);
					// delay animation
					Utils.delayProcess (ANIM_DURATION_SLIDE, delegate() {
						// alert
						scene.alert("S_ALERT_PURCHASE_FULL_VERSION_PRODUCT_SUCCESSFULLY");
					});
				} else if(product.isGemProduct()) {
					// The product's amount is credited as gems before saving.
					GameData.instance.increaseGem(product.amount);
					GameData.save();
					Singleton<GameManager>.Instance.getCurrScene().showSavingMask(true);
					
					// play sound effect
					SoundManager.play("buy");
					
					// alert
					string msg = Utils.getString("S_ALERT_PURCHASE_GEM_PRODUCT_SUCCESSFULLY", product.amount);
					scene.alert(msg);
					
					playBuyGemsAnimation(product);
				}
			} else {
				// play sound effect
				SoundManager.play("error");
				
				// A null product means the purchase failed, and the platform name is put into the
				// failure message.
				string platform_id = null;
				if(Utils.isAndroid()) {
					platform_id = "Android";
				} else if(Utils.isIOS()) {
					platform_id = "iOS";
				} else {
					platform_id = "Simulator";
				}
				string message = Utils.getString("S_ALERT_PURCHASE_GEM_PRODUCT_FAILED", platform_id);
				scene.alert(message);
			}
		});
	}
	
	private void playBuyGemsAnimation(IAPProduct product) {
		int gems = 0;
		int index = product.getGemProductIndex();
		// Maps gem product index 1 to 6 to the number of flying gem icons, for example index 3
		// gives 10; any other index plays no animation.
		switch(index) {
		case 1:
			gems = 1;
			break;
		case 2:
			gems = 4;
			break;
		case 3:
			gems = 10;
			break;
		case 4:
			gems = 16;
			break;
		case 5:
			gems = 23;
			break;
		case 6:
			gems = 30;
			break;
		}
		if(gems > 0) {
			scene.playFlyingGemAnimation(gems);
		}
		
	}
}
