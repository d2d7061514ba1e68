using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Wedge Matrix's bar: Bag Mapping's club and shot lines with replay and delete, and the swing to
/// play.
/// </summary>
public class WedgeMatrixPointInfoView : BagMappingPointInfoView
{
    private const string PathToPrefab = "Prefabs/WedgeMatrix/WMTargetInfo";

    [SerializeField] private Text _swingLine;

    public new static WedgeMatrixPointInfoView Create()
    {
        Transform parent = GameObject.FindGameObjectWithTag("MainCanvas").transform;
        return Instantiate(Resources.Load<GameObject>(PathToPrefab), parent).GetComponent<WedgeMatrixPointInfoView>();
    }

    public void UpdateInfo(int currentPointNumber, int maxPointsNumber, int shotNumber, int maxShots, string clubName, SwingTypes swing)
    {
        UpdateInfo(currentPointNumber, maxPointsNumber, shotNumber, maxShots, clubName);
        _swingLine.text = swing.GetSwingTypeString();
        _swingLine.color = swing.GetSwingTypeColor();
    }
}
