/*
 * Holds a carousel slot's three images and an index that Carousel sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarouselItem : MonoBehaviour {


    public Image item;
    public Image container;
    public Image overlay;
    public int index;

}
