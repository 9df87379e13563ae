/*
 * A horizontal photo carousel. StartPhotosShowwerFromSprites clears old photos, opens the panel
 * and, one frame later, builds a row of Image objects. Update reads the mouse in the editor and
 * the first touch elsewhere. Dragging moves the centre photo while ItemUpdate keeps the others
 * beside it, and a long enough release steps currIndex. When no drag is active, the centre photo
 * eases back to zero and pulls the row with it. hasLoaded gates all input and motion, and
 * ClosPlane clears it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

namespace UI
{
    public class NewPhotosShowwer : MonoBehaviour
    {
        public Transform targetGrid;
        public GameObject photoshowPanel;
        /// <summary>
        /// Size of each photo; its x plus itemSpace is the distance between neighbouring photo
        /// centres.
        /// </summary>
        public Vector2 itemSize = new Vector2(500, 400);
        private Item[] items;
        public float itemSpace = 10;
        public float dragSpeed = 1;
        /// <summary>
        /// Scales drag distance. It becomes 600 when a main camera exists because positions are
        /// then in viewport units from 0 to 1, so a 0.1 swipe moves the photo 60 units at dragSpeed
        /// 1.
        /// </summary>
        float dragSpeedRatio = 1.0f;
        int count;
        /// <summary>
        /// Index of the photo kept at the centre; every other photo is placed relative to it.
        /// </summary>
        int currIndex;
        float previousX;
        /// <summary>
        /// X where the current drag began, compared with the release point to decide whether to
        /// change photos.
        /// </summary>
        float previousXRemember;
        float[] poses;

        bool hasLoaded;
        bool isDraging;
        /// <summary>
        /// Set after the first nonzero move of a drag so the neighbour is brought to the front only
        /// once per drag.
        /// </summary>
        bool hasChangeLayer;
        Camera mainCamera;

        /// <summary>
        /// Wraps one runtime-created UI object that carries the RectTransform and Image for a
        /// photo.
        /// </summary>
        class Item
        {
            public RectTransform holder;
            public Image image;
            public GameObject go;
            public Item()
            {
                go = new GameObject("image");
                // Adding a RectTransform replaces the plain Transform, which sizeDelta and UI
                // layout need.
                holder = go.AddComponent<RectTransform>();
                image = go.AddComponent<Image>();
            }
        }

        void Start()
        {
            mainCamera = Camera.main;
            if (mainCamera)
            {
                dragSpeedRatio = 600.0f;
            }
            transform.localPosition = Vector3.zero;
        }

        void Update()
        {
            if (hasLoaded)
            {
                if (!isDraging)
                {
                    if (items != null)
                    {
                        RectTransform holder = items[currIndex].holder;
                        // Each frame moves the centre photo 20% of the way to zero, for example
                        // 100, then 80, then 64, so it settles smoothly at a speed that depends on
                        // frame rate.
                        holder.localPosition += (Vector3.zero - items[currIndex].holder.localPosition) * 0.2f;
                        ItemUpdate();
                    }
                }
                // The editor uses the mouse; builds handle only the Began, Moved and Ended phases
                // of the first touch.
                if (Application.isEditor)
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        OnTouchDown(Input.mousePosition);
                    }
                    if (Input.GetMouseButton(0))
                    {
                        OnTouchMove(Input.mousePosition);
                    }
                    if (Input.GetMouseButtonUp(0))
                    {
                        OnTouchUp(Input.mousePosition);
                    }
                }
                else
                {
                    if (Input.touchCount > 0)
                    {
                        if (Input.GetTouch(0).phase == TouchPhase.Began)
                        {
                            OnTouchDown(Input.GetTouch(0).position);
                        }
                        if (Input.GetTouch(0).phase == TouchPhase.Moved)
                        {
                            OnTouchMove(Input.GetTouch(0).position);
                        }
                        if (Input.GetTouch(0).phase == TouchPhase.Ended)
                        {
                            OnTouchUp(Input.GetTouch(0).position);
                        }
                    }
                }
            }
        }

        IEnumerator LoadPhotoSprites(Sprite[] images)
        {
            // Waits one frame before building, so the photos destroyed in
            // StartPhotosShowwerFromSprites are gone before new ones are parented.
            yield return 0;
            // An empty array leaves hasLoaded false, so the carousel stays empty and ignores
            // input.
            if (images.Length > 0)
            {
                count = images.Length;
                poses = new float[count];
                items = new Item[count];

                for (int i = 0; i < count; i++)
                {
                    items[i] = new Item();
                    items[i].holder.SetParent(targetGrid, false);
                    items[i].image.sprite = images[i];
                    items[i].holder.sizeDelta = itemSize;
                    // Places each photo by its offset from the starting index. With width 500,
                    // space 10 and currIndex 1, photo 0 sits at -510 and photo 2 at 510.
                    items[i].holder.localPosition = new Vector3((i - currIndex) * (itemSize.x + itemSpace), 0, 0);
                    poses[i] = -items[i].holder.localPosition.x;
                }
                hasLoaded = true;
            }
        }

        public void StartPhotosShowwerFromSprites(Sprite[] image, int curIndex = 0)
        {
            if (items != null)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    Destroy(items[i].go);
                }
                items = null;
                // Input waits for the new items, which are built a frame later.
                hasLoaded = false;
            }
            // curIndex is not range-checked and must be a valid index into the sprites.
            currIndex = curIndex;
            photoshowPanel.SetActive(true);
            StartCoroutine(LoadPhotoSprites(image));
        }

        /// <summary>
        /// 点击下一个
        /// </summary>
        public void Next()
        {
            // Only the index changes; Update's easing and ItemUpdate then slide the new centre
            // photo into place.
            currIndex++;
            if (currIndex > count - 1)
            {
                currIndex = count - 1;
            }
        }

        /// <summary>
        /// 上一个
        /// </summary>
        public void Prevoius()
        {
            currIndex--;
            if (currIndex < 0)
            {
                currIndex = 0;
            }
        }

        /// <summary>
        /// 触碰按下，记录手指初始位置
        /// </summary>
        void OnTouchDown(Vector3 pos)
        {
            if (hasLoaded)
            {
                if (mainCamera)
                {
                    // With a camera, screen pixels become viewport units from 0 to 1, which the
                    // 600 ratio and the 0.3 swipe threshold expect.
                    pos = mainCamera.ScreenToViewportPoint(pos);
                }
                isDraging = true;
                previousX = previousXRemember = pos.x;
            }
        }

        //触碰移动
        void OnTouchMove(Vector3 pos)
        {
            if (hasLoaded)
            {
                if (mainCamera)
                {
                    pos = mainCamera.ScreenToViewportPoint(pos);
                }
                // Only the change since the last move event is applied, so the photo tracks the
                // finger scaled by the ratio.
                float spaceMoved = pos.x - previousX;

                spaceMoved *= dragSpeedRatio * dragSpeed;

                previousX = pos.x;

                RectTransform holder = items[currIndex].holder;
                holder.localPosition += new Vector3(spaceMoved, 0, 0);
                ItemUpdate();

                // On the first movement of a drag, the neighbour on the side being revealed is
                // moved to the end of the sibling list so it draws above the others.
                if (!hasChangeLayer && spaceMoved != 0)
                {
                    // Moving left reveals the next photo; moving right reveals the previous one.
                    if (spaceMoved < 0)
                    {
                        if (currIndex < count - 1)
                        {
                            items[currIndex + 1].holder.SetSiblingIndex(count);
                        }
                    }
                    else
                    {
                        if (currIndex > 0)
                        {
                            items[currIndex - 1].holder.SetSiblingIndex(count);
                        }
                    }
                    hasChangeLayer = true;
                }
            }
        }

        // 碰触离开屏幕
        void OnTouchUp(Vector3 pos)
        {
            if (isDraging)
            {
                bool directionLeft = false;
                bool directionRight = false;
                if (mainCamera)
                {
                    pos = mainCamera.ScreenToViewportPoint(pos);
                    // With a camera, a swipe must cover more than 30% of the view width. Without
                    // one it must cover more than 2% of the screen width, for example 21.6 pixels
                    // on a screen 1080 pixels wide.
                    if (previousXRemember - pos.x > 0.3f)
                    {
                        directionLeft = true;
                    }
                    else if (pos.x - previousXRemember > 0.3f)
                    {
                        directionRight = true;
                    }
                }
                else
                {
                    if (previousXRemember - pos.x > Screen.width * 0.02f)
                    {
                        directionLeft = true;
                    }
                    else if (pos.x - previousXRemember > Screen.width * 0.02f)
                    {
                        directionRight = true;
                    }
                }
                // A left swipe shows the next photo and a right swipe the previous one; shorter
                // drags keep the index and the easing snaps the photo back.
                if (directionLeft)
                {
                    Next();
                }
                else if (directionRight)
                {
                    Prevoius();
                }
                isDraging = false;
                hasChangeLayer = false;
            }
        }

        void ItemUpdate()
        {
            for (int i = 0; i < currIndex; i++)
            {
                Vector3 pos = items[i].holder.localPosition;
                // Photo i stays exactly (currIndex - i) steps left of the centre photo. With a
                // step of 510 and the centre at 40, the photo two before sits at -980.
                pos.x = items[currIndex].holder.localPosition.x - (currIndex - i) * (itemSize.x + itemSpace);
                items[i].holder.localPosition = pos;
            }
            for (int i = currIndex + 1; i < count; i++)
            {
                Vector3 pos = items[i].holder.localPosition;
                pos.x = items[currIndex].holder.localPosition.x + (i - currIndex) * (itemSize.x + itemSpace);
                items[i].holder.localPosition = pos;
            }
        }

        public void ClosPlane()
        {
            photoshowPanel.SetActive(false);
            // Clearing hasLoaded stops Update from moving photos or taking input until the next
            // start; the photo objects remain until then.
            hasLoaded = false;
        }
    }
}
