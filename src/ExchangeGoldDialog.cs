/*
 * Lists gem-to-gold exchange products from GameManager and runs the exchange. initProducts builds
 * one block per product and labels its button with the product's 1-based position. doClickProduct
 * highlights the clicked block, parses that label back into a product and asks for confirmation.
 * confirmedPurchase or cancelPurchase then restores the block's color. The exchange runs 0.1 s
 * after confirmation and moves gems to gold only when enough gems are held.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ExchangeGoldDialog : MyDialog
{
    private GoldProduct selectedProduct;
    private GameObject selectedBlock;
    /// <summary>
    /// The block's color before highlighting, restored when the purchase is confirmed or cancelled.
    /// </summary>
    private Color blockColor;
    private Color32 selectedBlockColor = new Color32(250, 240, 200, 255);

    public ExchangeGoldDialog() {
    }

    protected override void Awake() {
        base.Awake();

        templateBlock.SetActive(false);
    }

    protected override void Start() {
        base.Start();

        string text = Utils.getString("S_PAWNSHOP_DLG_TITLE");
        Utils.changeText(lblTitle, text);
    }

    public override bool show(AnimationMode mode = AnimationMode.Slide, bool bPlaySoundEffect = true) {
        if (base.show(mode, bPlaySoundEffect)) {
            initProducts();
            return true;
        }

        return false;
    }

    public void initProducts() {
        float totalH = 0;
        float gap = 10;
        int i = 0;
        Vector2 templateSize = templateBlock.GetSize();

        Utils.removeAllChildren(displayPanel);
        List<GoldProduct> products = GameManager.Instance.getGoldProducts();
        if (products != null) {
            foreach (GoldProduct product in products) {
                float x = 0;
                // Blocks stack downward by template height plus gap; with height 100 and gap 10,
                // the third product sits at y = −220.
                float y = i * -(templateSize.y + gap);
                int count = i + 1;

                GameObject obj = Instantiate(templateBlock);
                obj.name = "Product " + count;
                obj.transform.SetParent(displayPanel.transform);
                obj.transform.localScale = new Vector2(1, 1);
                obj.transform.localPosition = new Vector2(x, y);
                RectTransform rt = obj.GetComponent<RectTransform>();
                // Zeroing the horizontal offsets puts the block's left and right edges on its
                // anchors and keeps its vertical offsets.
                rt.offsetMin = new Vector2(0, rt.offsetMin.y);
                rt.offsetMax = new Vector2(0, rt.offsetMax.y);

                obj.SetActive(true);

                Transform buttonTrans = obj.transform.Find("Button");
                // The button's text is the product's 1-based position; doClickProduct parses it to
                // find the product again.
                Utils.changeText(buttonTrans, (count).ToString());

                Transform imageTrans = obj.transform.Find("Image");
                // Product images are picked from the sprite sheet by position, so the sheet's
                // order must match the product list.
                Sprite sprite = Utils.getSpriteFromSheet("gold_product_" + count);
                Utils.changeImage(imageTrans, sprite);

                Transform titleTrans = obj.transform.Find("Title");
                Utils.changeText(titleTrans, product.title);

                Transform numberTrans = obj.transform.Find("Number");
                Utils.changeText(numberTrans, product.amount.ToString());

                Transform gemNumberTrans = obj.transform.Find("Gem Number");
                Utils.changeText(gemNumberTrans, product.gems.ToString());

                // Ends as the bottom of the last block: three products of height 100 with gap 10
                // give 320, and an empty list leaves 0.
                totalH = -y + templateSize.y;

                i++;
            }
        }

        RectTransform rt2 = displayPanel.GetComponent<RectTransform>();
        rt2.sizeDelta = new Vector2(rt2.sizeDelta.x, totalH);

        displayPanel.transform.localPosition = new Vector2(0, 0);
    }

    public void doClickProduct() {
        // The clicked object is the product button, whose parent is the block to highlight.
        GameObject obj = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        if (obj != null) {
            GameObject block = obj.transform.parent.gameObject;
            if (block) {
                selectedBlock = block;

                Image img = block.GetComponent<Image>();
                blockColor = img.color;
                img.color = selectedBlockColor;
            }

            Text text = obj.GetComponent<Text>();
            if (text != null) {
                int index = 0;
                if (int.TryParse(text.text, out index)) {
                    List<GoldProduct> products = GameManager.Instance.getGoldProducts();

                    // The parsed number must lie between 1 and the product count; it maps to list
                    // index − 1.
                    if (index > 0 && index <= products.Count) {
                        selectedProduct = products[index - 1];

                        if (selectedProduct != null) {
                            string msg = Utils.getString("S_CONFIRM_EXCHANGE_PRODUCT", selectedProduct.title);
                            scene.confirm(msg, confirmedPurchase, cancelPurchase);
                        }
                        else {
                            Utils.logWarning("cannot find the selected product");
                        }
                    }
                    else {
                        Utils.logWarning("index value is wrong! " + index);
                    }
                }
                else {
                    Utils.logWarning("cannot parse text to number");
                }
            }
            else {
                Utils.logWarning("there is no text component");
            }
        }
        else {
            Utils.logWarning("there is no selected game object");
        }
    }

    private void confirmedPurchase() {
        // The exchange runs 0.1 s later and reads selectedProduct at that time, then clears it.
        // The block highlight below is restored at once, before the delayed exchange runs.
        Utils.delayProcess(0.1f, () => {
            if (selectedProduct != null) {
                int curGems = GameData.instance.getGem();
                int reqGems = selectedProduct.gems;

                if (curGems >= reqGems) {
                    GameData.instance.decreaseGem(reqGems);
                    GameData.instance.playerData.increaseMoney(selectedProduct.amount);
                    SoundManager.play("buy");
                    playBuyGoldAnimation(selectedProduct);
                }
                else {
                    SoundManager.play("error");
                    scene.alert("S_ALERT_GEM_IS_NOT_ENOUGH");
                }

                selectedProduct = null;
            }
            else {
                Utils.logWarning("there is no selected product.");
                SoundManager.play("error");
            }
        });

        if (selectedBlock != null) {
            Image img = selectedBlock.GetComponent<Image>();
            img.color = blockColor;
            selectedBlock = null;
        }
    }

    private void cancelPurchase() {
        if (selectedBlock != null) {
            Image img = selectedBlock.GetComponent<Image>();
            img.color = blockColor;
            selectedBlock = null;
        }
    }

    private void playBuyGoldAnimation(GoldProduct product) {
        int num = 0;

        // The number of flying coins grows with the amount: 200000 or more gives 30, 20000 or more
        // gives 12, and anything less gives 4.
        if (product.amount >= 200000) {
            num = 30;
        }
        else if (product.amount >= 20000) {
            num = 12;
        }
        else {
            num = 4;
        }

        scene.playFlyingGoldAnimation(num);
    }
}
