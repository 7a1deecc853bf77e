/*
 * Shows a scrolling list of material offers from GameData, each priced in gems, and lets the
 * player buy one. initProducts builds one row per offer from a hidden template and caches the list
 * in products. Update then refreshes each row's remaining-time label about once a second, matching
 * rows to products by position. A click highlights the row and asks for confirmation. The confirm
 * and cancel callbacks share selectedProduct, selectedBlock and blockColor with the click handler;
 * confirming spends gems, credits material, removes the offer and rebuilds the list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class ExchangeMaterialDialog : MyDialog {
	
	private MaterialProduct	selectedProduct = null;
	private GameObject		selectedBlock = null;
	private Color			blockColor;
	/// <summary>
	/// Tint applied to the clicked row while the confirmation is open; the row's own color is kept
	/// in blockColor so the callbacks can restore it.
	/// </summary>
	private Color			selectedBlockColor = new Color32 (232, 255, 232, 255);
	
	/// <summary>
	/// Snapshot taken by initProducts; updateProductsRemainTime pairs the n-th child of
	/// displayPanel with products[n].
	/// </summary>
	private List<MaterialProduct>	products = null;
	
	/// <summary>
	/// Accumulates frame time so tick runs roughly once per second.
	/// </summary>
	private float  elapsedTime	= 0;
	
	protected override void Awake () {
		base.Awake ();
		
		templateBlock.SetActive (false);
	}
	
	protected override void Start () {
		base.Start ();
		
		// title
		string str_title = Utils.getString ("S_MATERIAL_SHOP_DLG_TITLE");
		Utils.changeText(lblTitle, str_title);
	}
	
	protected override void Update () {
		base.Update ();
		
		elapsedTime += Time.deltaTime;
		// Resetting to 0 rather than subtracting one second drops the overshoot, so ticks drift
		// slightly later than exactly one second apart.
		if(elapsedTime > 1.0f) { 
			elapsedTime = 0;
			tick();
		}
	}
	
	private void tick() {
		updateProductsRemainTime();
	}
	
	/// <summary>
	/// The rows are rebuilt only when the base dialog reports that it actually showed.
	/// </summary>
	public override bool show(AnimationMode mode=AnimationMode.Slide, bool bPlaySoundEffect=true) {
		if(base.show (mode, bPlaySoundEffect)) {
			// init products
			this.initProducts();
			
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Clears the panel, stacks one row per product downward and sets the panel height to cover
	/// them; with null or no products the height is 0.
	/// </summary>
	public void initProducts() {
		
		float resultHeight = 0;
		float space = 10;
		int index = 0;
		Vector2 size = templateBlock.GetSize();
		Utils.removeAllChildren(displayPanel);
		
		// get products
		products = GameData.instance.getMaterialProducts();
		if(products != null) {
			
			// iterate product array
			foreach(MaterialProduct product in products) {
				
				// calculate the drawing position
				float new_x = 0;
				float new_y = 0;
				// Example: row height 100 and space 10 place rows at y 0, -110, -220, and
				// resultHeight after the third row is 220 + 100 = 320.
				new_y = index * -(size.y + space);

				// create a new block
				int num = index + 1;
				GameObject block = (GameObject) GameObject.Instantiate(templateBlock);
				// The 1-based number given to the row name is also written to the button, and
				// doClickProduct parses it back to find the product.
				block.name = "Product "+num;
				block.transform.SetParent(displayPanel.transform);					// set parent
				block.transform.localScale = new Vector2(1f, 1f);					// set scale
				block.transform.localPosition = new Vector2(new_x, new_y);			// set position
				
				// fill the offsetMin and offsetMax to zero
				RectTransform rt = block.GetComponent<RectTransform>();
				// Zeroing only the horizontal offsets stretches the row to the panel's width and
				// keeps its vertical placement.
				rt.offsetMin = new Vector2(0, rt.offsetMin.y);
				rt.offsetMax = new Vector2(0, rt.offsetMax.y);
				
				// enable the block
				block.SetActive(true);
				
				// update button
				Transform tfButton = block.transform.Find("Button");
				Utils.changeText(tfButton, num.ToString());
				
				// update image
				Transform tfImage = block.transform.Find("Image");
				Sprite sprite = ItemMaterial.getSpriteByType(product.type);
				Utils.changeImage(tfImage, sprite);
				
				// update number
				Transform tfNum = block.transform.Find("Number");
				Utils.changeText(tfNum, product.amount.ToString());
				
				// update gem number
				Transform tfGemNum = block.transform.Find("Gem Number");
				Utils.changeText(tfGemNum, product.gems.ToString());
				
				// update remain time
				updateRemainTime(product, block);
				
				// update total height
				resultHeight = -new_y + size.y;
				
				// update index
				index += 1;
			}
		}
		
		// update scroll rect height
		RectTransform save_rt = displayPanel.GetComponent<RectTransform>();
		// Resetting the panel position scrolls the list back to the top.
		save_rt.sizeDelta = new Vector2(save_rt.sizeDelta.x, resultHeight);
		displayPanel.transform.localPosition = new Vector2(0, 0);
	}
	
	private void updateProductsRemainTime() {
		if(products != null) {
			int index = 0;
			// Relies on the children being in the same order as the cached products.
			foreach (Transform child in displayPanel.transform) {
				// product
				MaterialProduct product = products[index];
				updateRemainTime(product, child.gameObject);
				index ++;
				
			}
		}
	}
	
	private void updateRemainTime(MaterialProduct product, GameObject block) {
		int remainTime = product.getRemainTime();
		string str_remainTime = Utils.getTimeStringShort(remainTime);
		Transform tfRemain = block.transform.Find("Remain Time");
		Utils.changeText(tfRemain, str_remainTime);
	}
	
	public void doClickProduct() {
		// The selected object is the clicked button text, and its parent is the product row.
		GameObject go = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
		if(go != null) {
			// get owner block
			GameObject ownerBlock = go.transform.parent.gameObject;
			if(ownerBlock) {
				// save block data
				this.selectedBlock = ownerBlock;
				Image img = ownerBlock.GetComponent<Image>();
				// Saves the row's current color before tinting so it can be restored on confirm or
				// cancel.
				this.blockColor = img.color;
				img.color = this.selectedBlockColor;
			}
			
			// get text
			Text btn = go.GetComponent<Text>();
			if(btn != null) {
				
				// the btn.text is the index of product
				int index = 0;
				// Example: text "3" selects products[2]; the range check rejects 0 and numbers
				// past the list end.
				if(int.TryParse(btn.text, out index)) {
					// Reads the list fresh from GameData rather than using the cached field.
					List<MaterialProduct> products = GameData.instance.getMaterialProducts();
					if(index > 0 && index <= products.Count) {
						// get product
						this.selectedProduct = products[index - 1];
						// make sure product is not null
						if(this.selectedProduct != null) {
							// confirm
							scene.confirm(
								"S_CONFIRM_EXCHANGE_MATERIAL",			// message
								this.confirmedPurchase,					// confrim callback
								this.cancelPurchase);					// cancel callback
						} else {
							Utils.logWarning("cannot find the selected product");
						}
					} else {
						Utils.logWarning("index value is wrong! "+index);
					}
				} else {
					Utils.logWarning("cannot parse text to number");
				}
			} else {
				Utils.logWarning("there is no text component");
			}
		} else {
			Utils.logWarning("there is no selected game object");
		}
	}
	
	private void confirmedPurchase() {
		// The purchase runs after a 0.1 second delay, while the highlight restore below runs at
		// once.
		Utils.delayProcess (0.1f, delegate() {
			if(this.selectedProduct != null) {
				// make sure the gem is enough
				int gem = GameData.instance.getGem();
				int cost = this.selectedProduct.gems;
				// Gems are deducted only when the balance covers the cost; otherwise the error
				// sound and alert are shown and nothing changes.
				if(gem >= cost) {
					// got the gem, increase the material amount
					GameData.instance.decreaseGem(cost);
					GameData.instance.increaseMaterial(this.selectedProduct.type, this.selectedProduct.amount);
					// remove from product list
					GameData.instance.removeMaterialProduct(this.selectedProduct);
					// play sound effect
					SoundManager.play("buy");
					// reset ui
					this.initProducts();
					// update material number
					if(this.scene == MarketScene.Instance) {
						// The material crate display is refreshed only when this dialog belongs to
						// the market scene.
						MarketScene.Instance.showMaterialCrates ();
					}
					// play animation
					playBuyMaterialAnimation(this.selectedProduct);
				} else {
					// play sound effect
					SoundManager.play("error");
					// alert
					scene.alert("S_ALERT_GEM_IS_NOT_ENOUGH");
				}
				
				// reset the selection variables
				this.selectedProduct = null;
			} else {
				Utils.logWarning("there is no selected product.");
				// play sound effect
				SoundManager.play("error");
			}
		});
		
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
	
	private void playBuyMaterialAnimation(MaterialProduct product) {
		// One flying icon per ten units, rounded: 37 gives 4, while 4 rounds to 0 and is raised to
		// 1.
		int interval = Mathf.RoundToInt(product.amount / 10.0f);
		if(interval < 1) interval = 1;
		scene.playFlyingMaterialAnimation(product.type, interval);
	}
}
