/*
 * Shows one mana chunk, swapping its image between the serialized filled and empty sprites each
 * time Set is called.
 */
namespace LansaLix {
  using UnityEngine;
  using UnityEngine.UI;

  public sealed class PartyManaChunkUI : MonoBehaviour {
    [SerializeField]
    private Image image;
    [SerializeField]
    private Sprite emptyChunk;
    [SerializeField]
    private Sprite filledChunk;

    public void Set(bool isFilled) {
      image.sprite = isFilled ? filledChunk : emptyChunk;
    }
  }
}
