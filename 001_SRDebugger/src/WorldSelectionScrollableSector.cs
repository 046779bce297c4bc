/*
 * Shows the sector map inside a scroll view and turns clicks into hex picks. AdjustView moves the
 * map and selection marker onto the home or current world, depending on isHomeWorld, and reports
 * it to the panel when it lies in the current sector. A click is mapped through a flat hex layout
 * to the nearest hex, and the marker snaps to that hex's center. The hex's column and row are then
 * matched against world hex numbers to call the panel's found or missing callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using com.torbelio.Traveller.DataModel;
using System.Linq;
using com.redblobgames;

public class WorldSelectionScrollableSector : UpdatableVC, IPointerClickHandler
{
    [SerializeField] WorldSelectionPanelVC _window;
    [SerializeField] Image _selection;
    public bool isHomeWorld;

    World myWorld;

    protected override void OnEnable()
    {
        base.OnEnable();
        _selection.gameObject.SetActive(false);
        AdjustView();
    }

    /// <summary>
    /// Null or custom worlds leave the map and marker where they were.
    /// </summary>
    public void AdjustView()
    {
        if (!isHomeWorld)
            myWorld = DataModel.Character.CurrentWorld;
        else
            myWorld = DataModel.Character.HomeWorld;

        if (myWorld != null && !myWorld.isCustomWorld)
        {
            LoadSelectionCircle();
            LoadMapLocation();
            if (myWorld.SectorName == DataModel.Character.CurrentSector)
            {
                _window.OnWorldMetadataWasFound(myWorld);
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        _window.OnMapWasClicked();

        Vector2 localPoint = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out localPoint);

        // Uses the same layout values as LoadSelectionCircle, so clicked and loaded markers land
        // on the same hex centers.
        Point center = new Point(37, 37);
        Point vector = new Point(42, 39);
        // UI local y grows upward while the layout's pixel y grows downward, hence the sign flip
        // here and again when placing the marker.
        Point clickPixel = new Point(localPoint.x, -localPoint.y);
        Layout lay = new Layout(Layout.flat, center, vector);

        Hex hex = FractionalHex.HexRound(Layout.PixelToHex(lay, clickPixel));
        Point point = Layout.HexToPixel(lay, hex);

        _selection.gameObject.SetActive(true);
        _selection.rectTransform.localPosition = new Vector3((float)point.x, -(float)point.y + 1f);

        OffsetCoord coord = OffsetCoord.QoffsetFromCube(OffsetCoord.ODD, hex);

        // Offset coordinates start at 0 but hex numbers start at 01, so the top-left hex 0,0
        // becomes 1,1 and matches hex number 0101.
        coord = new OffsetCoord(coord.col + 1, coord.row + 1); // the nastiest hack ever


        FindData(coord);


    }
    /// <summary>
    /// Splits each padded hex number into column and row, e.g. 1910 gives 19 and 10. Stops at the
    /// first world with that hex in the current sector, compared case-insensitively; otherwise
    /// reports the hex as missing.
    /// </summary>
    private void FindData(OffsetCoord coord)
    {
        foreach (World world in DataModel.DataManager.Worlds.ToList())
        {
            string hexCoord = string.Format("{0:D4}", world.hexNumber);
            int x = int.Parse(hexCoord.Substring(0, 2));
            int y = int.Parse(hexCoord.Substring(2, 2));
            if (coord.col == x && coord.row == y && world.SectorName.ToLower() == DataModel.Character.CurrentSector.ToLower())
            {
                _window.OnWorldMetadataWasFound(world);
                return;
            }
        }
        _window.OnWorldMetadataMissing(coord.col, coord.row);
    }

    /// <summary>
    /// Estimates the world's pixel spot from its hex number, then snaps it through the layout to a
    /// hex center; e.g. 307 gives column 3, which is odd, so y = 7 * 64 - 7 = 441 and x = 3 * 56 -
    /// 33 = 135.
    /// </summary>
    void LoadSelectionCircle()
    {
        string hexNum = myWorld.hexNumber.ToString();
        while (hexNum.Length < 4)
        { // Let's add the required zeros if the it is shorter than 4 digits
            hexNum = "0" + hexNum;
        }
        Vector2 pos = new Vector2(int.Parse(hexNum.Substring(0, 2)), int.Parse(hexNum.Substring(2, 2)));
        if (pos.x % 2 == 0)
        {
            pos.y = (pos.y) * 65 - 5;
        }
        else
        {
            pos.y = (pos.y) * 64 - 7;
        }
        pos.x = (pos.x) * 56 - 33;

        Point center = new Point(37, 37);
        Point vector = new Point(42, 39);
        Point location = new Point(pos.x, pos.y);
        Layout lay = new Layout(Layout.flat, center, vector);

        Hex hex = FractionalHex.HexRound(Layout.PixelToHex(lay, location));
        Point point = Layout.HexToPixel(lay, hex);

        _selection.gameObject.SetActive(true);
        _selection.rectTransform.localPosition = new Vector3((float)point.x, -(float)point.y + 1f);
    }

    /// <summary>
    /// Moves the map so the world sits near the view; e.g. 307 gives y = 7 * 2604 / 40 - 195 =
    /// 260.7 and x = -3 * 1801 / 32 + 252 ≈ 83.16.
    /// </summary>
    void LoadMapLocation()
    {
        string hexNum = myWorld.hexNumber.ToString();
        while (hexNum.Length < 4)
        { // Let's add the required zeros if the it is shorter than 4 digits
            hexNum = "0" + hexNum;
        }
        Vector2 pos = new Vector2(int.Parse(hexNum.Substring(0, 2)), int.Parse(hexNum.Substring(2, 2)));
        pos.y = pos.y * 2604 / 40f - 195;
        pos.x = -pos.x * 1801 / 32f + 252;
        transform.localPosition = pos;
    }

}
