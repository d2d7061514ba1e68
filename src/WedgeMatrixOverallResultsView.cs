using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// First results page: a row for each club, from shortest to longest, with the average carry or
/// total of each swing (a column for each swing type).
/// </summary>
public class WedgeMatrixOverallResultsView : MonoBehaviour
{
    [SerializeField] private Text[] _clubLabels;
    [SerializeField] private Text[] _distanceLabels;

    private IWedgeMatrixGameType _game;
    private WedgeMatrixGameData _gameData;

    private WedgeMatrixGameData GameData => _game != null ? _game.GameData : _gameData;

    public void Init(IWedgeMatrixGameType game)
    {
        _game = game;
    }

    public void Init(WedgeMatrixGameData gameData)
    {
        _gameData = gameData;
    }

    public void UpdateView(bool isTotal)
    {
        IList<WedgeMatrixPointSetup> points = GameData.GetSortedPoints(isTotal);
        for (var row = 0; row < _clubLabels.Length; row++)
        {
            WedgeMatrixPointSetup point = row < points.Count ? points[row] : null;
            _clubLabels[row].text = point == null ? string.Empty : Club.GetLocalizedClubName(point.ClubInfo.ClubName);
            foreach (SwingTypes swing in Enum.GetValues(typeof(SwingTypes)))
            {
                _distanceLabels[row * 4 + (int)swing].text = point == null ? string.Empty : WedgeMatrixGameData.DistanceText(point, swing, isTotal);
            }
        }
    }
}
