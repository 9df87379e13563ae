/*
 * Animates a scan line that moves down from y=230 to y=-230 at 160 units per second and jumps back
 * to the top. One full pass takes 460/160, about 2.9 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PanelScanner : MonoBehaviour
    {
        private const float deltaY = 460;

        private const float ySpeed = 160;

        private const float kDuration = 1.5f;

        public RectTransform scanlineRT;

        public AudioClip sound;

        private float maxY;
        private float minY;
        private float currentY;

        private void Start()
        {
            this.maxY = 230;
            // The range is symmetric around the centre, so the total travel is 460.
            this.minY = -maxY;
            StartScanline();
        }

        public void StartScanline()
        {
            this.currentY = maxY;
            if (scanlineRT)
            {
                scanlineRT.anchoredPosition = new Vector2(0, currentY);
            }
            else
            {
                // Without a scan line the component disables itself, so Update never touches the
                // missing RectTransform.
                this.enabled = false;
            }
            SetScanlineVisible(true);
        }

        public void StopScanline()
        {
            SetScanlineVisible(false);
        }



        private void SetScanlineVisible(bool visible)
        {
            if (scanlineRT)
            {
                scanlineRT.gameObject.SetActive(visible);
            }
        }

        private void Update()
        {
            currentY -= ySpeed * Time.deltaTime;

            // Once the line drops below minY it restarts at maxY, so it only ever moves downward.
            if (currentY < minY)
            {
                currentY = maxY;
            }

            scanlineRT.anchoredPosition = new Vector2(0, currentY);
        }
    }
}
