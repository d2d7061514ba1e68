/*
 * Applies one color to every Image in a serialized list, so all the tinted parts of a profile
 * picture match. An empty list changes nothing.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class ProfileImageView : MonoBehaviour
{
    [SerializeField]
    private List<Image> _coloredImages;
    
    public void UpdateView(Color color)
    {
        foreach(Image image in _coloredImages)
        {
            image.color = color;
        }
    }
}
