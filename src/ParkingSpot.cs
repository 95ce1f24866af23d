using DG.Tweening;
using UnityEngine;

// Its object has the tag "ParkingSpot" and a trigger Collider2D.
public class ParkingSpot : MonoBehaviour
{
    // The car's top sprite and level sprite, shown while the spot is taken.
    public SpriteRenderer occupiedSprite;
    public SpriteRenderer currentLevelSprite;

    public DOTweenAnimation parkingSign;

    // Shown while a dragged car may be dropped here (ParkingController.ShowAvailableSpots).
    public GameObject availableMarker;

    [SerializeField]
    private GameObject hoverSprite;

    // Marks the spot of a car that is out racing.
    [SerializeField]
    private GameObject recallCanvas;

    private Car currCar;
    private bool isTaken;
    private int parkingIndex;

    // Set by ParkingController from its list.
    public int ParkingIndex
    {
        get { return parkingIndex; }
        set { parkingIndex = value; }
    }

    public Car CurrCar
    {
        get { return currCar; }
    }

    // True refreshes the sprites from CurrCar's level; false frees the spot.
    public bool IsTaken
    {
        get { return isTaken; }
        set
        {
            isTaken = value;

            if (value && currCar != null)
            {
                occupiedSprite.sprite = GameController.Instance.GetTopSprite(currCar.CarLevel);
                currentLevelSprite.sprite = GameController.Instance.GetLevelSprite(currCar.CarLevel);
            }
            else if (!value)
            {
                currCar = null;
                occupiedSprite.sprite = null;
                currentLevelSprite.sprite = null;
                recallCanvas.SetActive(false);
            }
        }
    }

    public void Claim(Car _car)
    {
        currCar = _car;
        IsTaken = true;
    }

    public void Release(Car _car)
    {
        if (currCar == _car)
            IsTaken = false;
    }

    public void ShowHoverSprite()
    {
        hoverSprite.SetActive(true);
    }

    public void HideHoverSprite()
    {
        hoverSprite.SetActive(false);
    }

    public void ShowRecallCanvas()
    {
        recallCanvas.SetActive(true);
    }
}
