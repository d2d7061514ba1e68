/*
 * Shows the one icon out of four child images that matches a UserClub's type; null data leaves the
 * current icons unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class DraggableClubIconView : MonoBehaviour
{
	[SerializeField] private Image _driverImage;
	[SerializeField] private Image _hybridImage;
	[SerializeField] private Image _ironImage;
	[SerializeField] private Image _putterImage;

	public void UpdateView(UserClub data)
	{
		if (data == null) return;
		SetActiveClubIcon(data.ClubType);
	}

	private void SetActiveClubIcon(string clubType)
	{
		// Undefined, Driver and Wood share the driver icon, and Iron, Wedge and Sand Wedge share
		// the iron icon; any other type leaves all four hidden.
		HideAllImages();

		switch (clubType)
		{
			case "Undefined":
			case "Driver":
			case "Wood":
				_driverImage.gameObject.SetActive(true);
				break;
			case "Hybrid":
				_hybridImage.gameObject.SetActive(true);
				break;
			case "Iron":
			case "Wedge":
			case "Sand Wedge":
				_ironImage.gameObject.SetActive(true);
				break;
			case "Putter":
				_putterImage.gameObject.SetActive(true);
				break;
		}
	}

	private void HideAllImages()
	{
		_driverImage.gameObject.SetActive(false);
		_hybridImage.gameObject.SetActive(false);
		_ironImage.gameObject.SetActive(false);
		_putterImage.gameObject.SetActive(false);
	}
}
