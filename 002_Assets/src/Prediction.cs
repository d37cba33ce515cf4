/*
 * Shows a forecast either as signed text such as "+3" or "-2", or as one of three dividend icons,
 * and colours them by whether the dark image is on. SetPrediction picks what to show, and SetDark
 * switches between the dark image and the circle. SetDark(true) turns everything white.
 * SetDark(false) leaves the colours as they were, so SetPrediction has to run again to restore the
 * forecast colour and the green icons.
 */
using UnityEngine;
using UnityEngine.UI;
using garvoVo.Logic.SXP.Model;

/// <summary>
/// Prediction.
/// </summary>
public class Prediction : MonoBehaviour
{
	/// <summary>
	/// The dividend.
	/// </summary>
	[SerializeField] private Image[] dividend;

	/// <summary>
	/// The prediction.
	/// </summary>
	[SerializeField] private Text prediction;

	/// <summary>
	/// The predict image component
	/// </summary>
	[SerializeField] private Image dark;
	[SerializeField] private Image circle;
	
	/// <summary>
	/// Sets the prediciton.
	/// </summary>
	/// <param name="forecast">Forecast.</param>
	public void SetPrediction(ForecastType forecast)
	{
		// Stays empty for dividend forecasts and for any unlisted value, so the text is cleared
		// whenever an icon shows instead.
		string numberText = string.Empty;

		// Every icon is hidden first so that at most one stays on after the switch; the Dividend
		// cases need at least three entries in the array.
		for (int i = 0; i < dividend.Length; i++) 
		{
			dividend[i].enabled = false;	
		}

		switch (forecast) {
		case ForecastType.Bust1:
			numberText = "-1";
			break;
		case ForecastType.Bust2:
			numberText = "-2";
			break;
		case ForecastType.Bust3:
			numberText = "-3";
			break;
		case ForecastType.Bust4:
			numberText = "-4";
			break;
		case ForecastType.Dividend1:
			dividend[0].enabled = true;
			break;
		case ForecastType.Dividend2:
			dividend[1].enabled = true;
			break;
		case ForecastType.Dividend3:
			dividend[2].enabled = true;
			break;
		case ForecastType.Grow1:
			numberText = "+1";
			break;
		case ForecastType.Grow2:
			numberText = "+2";
			break;
		case ForecastType.Grow3:
			numberText = "+3";
			break;
		case ForecastType.Grow4:
			numberText = "+4";
			break;
		case ForecastType.Grow5:
			numberText = "+5";
			break;
		default:
			numberText = string.Empty;
			break;
		}
		
		prediction.text = numberText;

		// With the dark image on, text and icons are white; otherwise the text takes the forecast
		// colour from the stock market controller and the icons turn green.
		if (dark.enabled)
		{
			prediction.color = Color.white;
			foreach (var image in dividend)
			{
				image.color = Color.white;
			}
		}
		else
		{
			prediction.color = StockMarketInfoController.Instance.GetForeCastColor(forecast);

			foreach (var image in dividend)
			{
				image.color = Color.green;
			}
		}
	}

	/// <summary>
	/// True shows the dark image and hides the circle, false does the reverse; only the true case
	/// recolours.
	/// </summary>
	public void SetDark(bool known)
	{
		dark.enabled = known;
		circle.enabled = !known;
		
		if (known)
		{		
			prediction.color = Color.white;
			foreach (var image in dividend)
			{
				image.color = Color.white;
			}
		}
	}

	public bool GetDark()
	{
		return dark.enabled;
	}
}
