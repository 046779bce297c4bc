using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WooCommerceNET.WooCommerce.v1;

/// <summary>
/// One store tile: the product's name, price and picture, and a mark when the user owns it.
/// Tapping it shows the product in the store's info panel.
/// </summary>
public class ProductSquare : MonoBehaviour
{
    public Product product;
    public RawImage productImage;
    public Text titleText;
    public Text priceText;
    public GameObject purchasedMark;
    public Button button;

    private StoreScreen _store;

    /// <summary>
    /// Names the tile after the product, since the store's info panel reads its title from the
    /// object name, and starts loading the product's first picture.
    /// </summary>
    public void Init(Product product, StoreScreen store)
    {
        this.product = product;
        _store = store;
        name = product.name;
        titleText.text = product.name;
        priceText.text = "$" + product.price;
        button.onClick.AddListener(OnSelect);

        var image = product.images.FirstOrDefault(i => !string.IsNullOrEmpty(i.src));
        if (image != null)
        {
            gameObject.AddComponent<ImageDownloader>().Load(image.src, texture =>
            {
                if (texture != null)
                {
                    productImage.texture = texture;
                }
            });
        }
    }

    public void SetPurchased(bool purchased)
    {
        purchasedMark.SetActive(purchased);
    }

    public void OnSelect()
    {
        _store.SelectProduct(this);
    }
}
