/*
 * Builds and shows a store panel of purchasable software products fetched from the shop's REST
 * API. On platforms other than Android, Start fetches the product list once per run and caches it
 * in a static field. It then filters the list and creates one ProductSquare per remaining product
 * under the grid. Show moves the panel into place, marks owned products using license tokens from
 * the static data manager and selects the first square. Selecting a square fills the info panel.
 * dm must be set before Show or ProductOwned is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using Newtonsoft.Json;
using WooCommerceNET;
using WooCommerceNET.WooCommerce.v1;
using UnityEngine;
using UnityEngine.UI;

public class StoreScreen : MonoBehaviour
{
    /// <summary>
    /// Raw product list cached across screens. Once it is filled, later GetProducts calls skip the
    /// request.
    /// </summary>
    public static List<Product> wcProducts;
    /// <summary>
    /// Filtered product list, held in a static field.
    /// </summary>
    public static List<Product> products = new List<Product>();

    public List<ProductSquare> productSquares;

    public GridLayoutGroup productSquaresRoot;
    public ProductSquare productSquarePrefab;

    public Text infoPanelTitle;
    public RawImage infoPanelProductImage;
    public Text infoPanelPurchased;
    public Text infoPanelDescription;

    public static DataManager dm;

    private ProductSquare selectedProduct;
    private Vector3 startPos;
    private RectTransform storeContentRect;

    void Awake()
    {
        // Remembers the starting position that Hide returns the panel to.
        startPos = transform.localPosition;
        storeContentRect = productSquaresRoot.GetComponent<RectTransform>();
    }

    // Start is called before the first frame update
    public void Start()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            StartCoroutine(GetProducts((List<Product> p) =>
           {
               Debug.Log("num allProducts: "+ p.Count + "; first product name: " + p[0].name);
               // The raw list is passed to InitializeStore, which filters it again itself.
               products = FilterProductsForSoftware(p);
               this.InitializeStore(p);
           }));
        }
        else
        {
            Debug.Log("We are on Android, so we're disabling the store");
        }
    }

    public void Show()
    {
        transform.localPosition = Vector3.zero;
        MarkPurchasedProducts();
        gameObject.SetActive(true);

        // Cell size is recomputed on each Show from the grid's current width.
        SetGridCellSize();
    }

    public void Hide()
    {
        transform.localPosition = startPos;
        gameObject.SetActive(false);
    }

    public void SelectProduct(ProductSquare product)
    {
        selectedProduct = product;
        infoPanelTitle.text = product.name+" ($"+ product.product.price + ")";
        infoPanelProductImage.texture = product.productImage.texture;
        // Removes paragraph and line-break tags from the short description and replaces two
        // numeric character entities before the text is shown.
        string description = product.product.short_description.Replace("<p>","");
        description = description.Replace("</p>","");
        description = description.Replace("&#8217;","'");
        description = description.Replace("<br />","");
        description = description.Replace("&#8212;","");

        infoPanelDescription.text = description;
        infoPanelPurchased.gameObject.SetActive(ProductOwned(product.product));
    }

    public void GoToProductPage()
    {
        Application.OpenURL(selectedProduct.product.permalink);
    }

    public static bool ProductOwned(Product product)
    {
        // A product counts as owned when any license token with a non-blank ProductId equals the
        // product id as text; for example, token "123" matches id 123.
        bool ownsProduct = dm.GetAsset<ProductLicenseToken>().ToList().Where(plt => !String.IsNullOrWhiteSpace(plt.ProductId)).Any(plt => plt.ProductId == product.id.ToString());
        return ownsProduct;
    }

    public void MarkPurchasedProducts()
    {
        foreach (ProductSquare s in productSquares)
        {
            s.SetPurchased(ProductOwned(s.product));
        }

        // Needs at least one square, because the first one becomes the selection.
        SelectProduct(productSquares[0]);
    }

    private void InitializeStore(List<Product> allProducts)
    {
        var products = FilterProductsForSoftware(allProducts);

        // Removes the existing children before squares are added for the filtered products.
        foreach (Transform child in productSquaresRoot.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        foreach (var productInfo in products)
        {
            var square = Instantiate(productSquarePrefab, productSquaresRoot.transform);
            productSquares.Add(square);

            square.productImage.texture = null;
            square.Init(productInfo, this);
        }
    }

    /// <summary>
    /// Retrieve list of all products from the WooCommerce.NET API.
    /// </summary>
    IEnumerator GetProducts(ProductCallback callback)
    {
        // Only the first call sends a request. It asks for a page size of 100, so this single page
        // returns at most that many products.
        if (wcProducts == null)
        {
            var rest = new RestAPI(System.Environment.GetEnvironmentVariable("RPGSUITE_SHOP_URL") ?? "https://shop.example/wp-json/wc/v1/", "ck_YOUR_CONSUMER_KEY", "cs_YOUR_CONSUMER_SECRET");
            var wc = new WCObject(rest);

            var parameters = new Dictionary<string, string>();
            parameters.Add("per_page", "100");

            var products = wc.GetProducts(parameters);

            // Waits each frame for the request task to finish, without blocking Unity's main loop.
            yield return new WaitUntil(() => products.IsCompleted);

            wcProducts = products.Result;
        }

        callback(wcProducts);
    }

    /// <summary>
    /// Keeps products that are purchasable, in stock, published, in a category with slug "software"
    /// and priced above zero. The original order is kept.
    /// </summary>
    private List<Product> FilterProductsForSoftware(List<Product> allProducts)
    {
        List<Product> products = new List<Product>();

        foreach (Product p in allProducts)
        {
            if (p.purchasable == true &&
                p.in_stock == true &&
                p.status == "publish")
            {
                //trash any non-software
                if (p.categories.Any(cat => cat.slug == "software"))
                {
                    if (p.price > 0)
                    {
                        products.Add(p);
                    }
                }
            }
        }

        return products;
    }

    private void SetGridCellSize()
    {
        // For example, a width of 1100 gives cells of 500 by 500 and spacing of 66 both ways, so
        // two cells fit in each row.
        float cellSize = storeContentRect.rect.width / 2.2f;
        productSquaresRoot.cellSize = new Vector2(cellSize, cellSize);
        productSquaresRoot.spacing = new Vector2(.06f * storeContentRect.rect.width, .06f * storeContentRect.rect.width);
    }

    delegate void ProductCallback(List<Product> products);
}
