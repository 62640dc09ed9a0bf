/*
 * Drives a horizontal carousel of 3D gun models whose positions and colours are eased through
 * DOTween. Start and OnEnable lay out the children of mainNode one horizontalOffset apart and
 * select the gun at index -locationIndex. Pointer events and raw touches in Update shift
 * nodePointPos, and mainNode is lerped toward it every frame. When the nearest index changes,
 * UpdGuns swaps the highlighted gun, updates the arrow buttons and indicator circles through
 * CheckArrows, and notifies StartCanvasController. locationIndex is kept at zero or below, so gun
 * i sits at locationIndex -i.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HorizontalScroll : MonoBehaviour
{
    private DataManager dm;

    /// <summary>
    /// Only Dragging and Scrolling let MoveScrollBy move the node; Update turns Aligning into a
    /// snap to the nearest slot and then returns to Idle.
    /// </summary>
    private enum ScrollState
    {
        Idle,
        Dragging,
        Scrolling,
        Aligning
    }

    private ScrollState scrollState;
    public StartCanvasController mCanvasController;
    public RectTransform mainCanvas;
    public GameObject mainNode;

    private Transform mainNodePos;

    public float maxBounce;
    private float minOffset = 0.0f;
    private float maxOffset = 0.0f;
    /// <summary>
    /// Scale from screen-drag units to canvas units; Start divides it by the canvas scale, so a
    /// canvas scale of 0.5 makes it 2.
    /// </summary>
    private float deltaOffset = 1f;
    private float speedBounce;
    /// <summary>
    /// Per-frame lerp fractions for mainNode: the drag value (0.6) follows the finger closely, and
    /// the align value (0.2) eases in after release.
    /// </summary>
    private float speedBounceDrag = 0.6f;
    private float speedBounceAlign = 0.2f;

    private Vector2 lastTouchPos;
    private Vector2 curTouchPos;
    /// <summary>
    /// Target anchored position of mainNode; only x changes after setup, and Update lerps the real
    /// position toward it.
    /// </summary>
    private Vector3 nodePointPos;

    private float scrollSpeed;

    private PointerEventData pointerData;

    public int horizontalOffset;
    public int nodeYPos;

    public int locationIndex;
    private Vector2 lastTouchForcePos = Vector2.zero;

    private List<GameObject> guns = new List<GameObject>();

    /// <summary>
    /// Resting local slot of each gun inside mainNode, used to put a deselected gun back where it
    /// belongs.
    /// </summary>
    private List<Vector3> gunsPos = new List<Vector3>();
    
    private List<GunScrollScript> gunsRot = new List<GunScrollScript>();

    private int curLocationIndex;
    /// <summary>
    /// Index the selection moved away from, which CheckArrows compares with locationIndex to choose
    /// which circle pulses.
    /// </summary>
    private int curPrevLocationIndex;
    
    private int touchLocationIndex;

    private Vector2 touchForce = Vector2.zero;
    
    public float gunScaleSpeed = 0.1f;
    public float scrollCoeff = 100f;

    [SerializeField] private Guns gunsSO;
    
    [SerializeField] private Color mainColorOff;
    [SerializeField] private Color toonColorOff;
    
    [SerializeField] private Button leftArrowBtn;
    [SerializeField] private Button rightArrowBtn;

    [SerializeField] private Image leftArrow;
    [SerializeField] private Image rightArrow;
    
    [SerializeField] private Color normalBtnColor;
    [SerializeField] private Color offBtnColor;

    [SerializeField] private Transform[] circlesR;
    [SerializeField] private Transform[] circlesL;
    
    void Start()
    {
        dm = DataManager.instance;

        scrollState = ScrollState.Idle;
        mainNodePos = mainNode.transform;
        nodePointPos.y = nodeYPos;

        // A non-negative tempGunOpen takes priority over curGun, and the chosen index is negated
        // into the carousel's non-positive convention.
        if (dm.tempGunOpen<0)
            locationIndex = -dm.curGun;
        else
            locationIndex = -dm.tempGunOpen;

        // Shifting the node left by index times spacing centres the chosen gun, for example index
        // -2 with spacing 500 gives x = -1000.
        nodePointPos.x = locationIndex * horizontalOffset;
        curLocationIndex = locationIndex;
        curPrevLocationIndex = locationIndex;
        mainNode.GetComponent<RectTransform>().anchoredPosition = new Vector2(nodePointPos.x, nodePointPos.y);

        // Dividing by the canvas scale makes one screen unit of drag move the node by one canvas
        // unit.
        deltaOffset /= mainCanvas.localScale.x;

        foreach (Transform gun in mainNode.transform)
        {
            guns.Add(gun.gameObject);
            gunsRot.Add(gun.GetComponent<GunScrollScript>());
        }

        // Guns are matched to gunsSO entries by child order, so the asset needs at least as many
        // entries as mainNode has children.
        for (int i = 0; i < guns.Count; i++)
        {
            guns[i].GetComponent<MeshFilter>().mesh = gunsSO.guns[i].mesh;
            guns[i].GetComponent<MeshRenderer>().material = gunsSO.guns[i].gunMatUI;

            gunsPos.Add(new Vector3(i * horizontalOffset, 0, -200));

            guns[i].transform.localPosition = new Vector3(i * horizontalOffset, 0, -200);

            maxOffset += horizontalOffset;
            
            guns[i].transform.localScale = new Vector3(gunsRot[i].scaleFrom, gunsRot[i].scaleFrom, gunsRot[i].scaleFrom);

            gunsSO.guns[i].gunMatUI.SetColor("_Color", mainColorOff);
            gunsSO.guns[i].gunMatUI.SetColor("_ToonColor", toonColorOff);
        }
        
        guns[-locationIndex].transform.localScale = new Vector3(gunsRot[-locationIndex].scaleTo, gunsRot[-locationIndex].scaleTo, gunsRot[-locationIndex].scaleTo);
        
        gunsSO.guns[-locationIndex].gunMatUI.SetColor("_Color", Color.white);
        gunsSO.guns[-locationIndex].gunMatUI.SetColor("_ToonColor", Color.white);

        maxOffset -= horizontalOffset;

        SwitchGun();
        CheckArrows();
    }

    /// <summary>
    /// On the first activation this runs before Start, so guns is still empty: the loop does
    /// nothing and SwitchGun's guard returns early. On later activations it resets the layout from
    /// the current DataManager choice.
    /// </summary>
    void OnEnable()
    {
        dm = DataManager.instance;
        
        if (dm.tempGunOpen<0)
            locationIndex = -dm.curGun;
        else
            locationIndex = -dm.tempGunOpen;
        
        scrollState = ScrollState.Idle;
        mainNodePos = mainNode.transform;
        nodePointPos.y = nodeYPos;
        nodePointPos.x = locationIndex * horizontalOffset;
        curLocationIndex = locationIndex;
        curPrevLocationIndex = locationIndex;
        mainNode.GetComponent<RectTransform>().anchoredPosition = new Vector2(nodePointPos.x, nodePointPos.y);

        for (int i = 0; i < guns.Count; i++)
        {
            // A previously selected gun may have been reparented to this object by SwitchGun or
            // UpdGuns, so every gun is first returned to mainNode.
            guns[i].transform.parent = mainNode.transform;

            guns[i].transform.localScale = new Vector3(gunsRot[i].scaleFrom, gunsRot[i].scaleFrom, gunsRot[i].scaleFrom);
            
            guns[i].transform.localPosition = gunsPos[i];
            
            gunsSO.guns[i].gunMatUI.SetColor("_Color", mainColorOff);
            gunsSO.guns[i].gunMatUI.SetColor("_ToonColor", toonColorOff);
        }
        
        gunsSO.guns[-locationIndex].gunMatUI.SetColor("_Color", Color.white);
        gunsSO.guns[-locationIndex].gunMatUI.SetColor("_ToonColor", Color.white);
     
        SwitchGun();
        CheckArrows();
    }
    
    private void CheckArrows()
    {
        // Index 0 is the first gun, so left is disabled; -(count - 1) is the last gun, so right is
        // disabled.
        if (locationIndex == 0)
        {
            leftArrowBtn.interactable = false;
            leftArrow.color = offBtnColor;
            rightArrowBtn.interactable = true;
            rightArrow.color = normalBtnColor;
        }
        else if (-locationIndex >= guns.Count - 1)
        {
            leftArrowBtn.interactable = true;
            leftArrow.color = normalBtnColor;
            rightArrowBtn.interactable = false;
            rightArrow.color = offBtnColor;
        }
        else
        {
            leftArrowBtn.interactable = true;
            leftArrow.color = normalBtnColor;
            rightArrowBtn.interactable = true;
            rightArrow.color = normalBtnColor;
        }

        // circlesL is filled from its end. With 4 circles and locationIndex -2, circlesL[3] and
        // circlesL[2] are shown and the rest are hidden; DOKill stops any pulse before scale is
        // forced.
        for (int i = 0; i < circlesL.Length; i++)
        {
            if (i < -locationIndex)
            {
                circlesL[circlesL.Length - i - 1].DOKill();
                circlesL[circlesL.Length - i - 1].localScale = Vector3.one;
            }
            else
            {
                circlesL[circlesL.Length - i - 1].DOKill();
                circlesL[circlesL.Length - i - 1].localScale = Vector3.zero;   
            }
        }
        
        for (int i = 0; i < circlesR.Length; i++)
        {
            // A right circle is shown while i < Length + locationIndex - 1. With 4 circles and
            // locationIndex -2, only circlesR[0] stays visible.
            if (i < circlesR.Length + locationIndex - 1)
            {
                circlesR[i].DOKill();
                circlesR[i].localScale = Vector3.one;
            }
            else
            {
                circlesR[i].DOKill();
                circlesR[i].localScale = Vector3.zero;    
            }
        }

        // Moving to a higher gun makes the index smaller, so the newly shown left circle pulses.
        // For example, going from -1 to -2 with 4 circles pulses circlesL[2]. The second tween
        // waits 0.2 s, so the scale goes up to 1.5 and then back to 1.
        if (curPrevLocationIndex > locationIndex)
        {
            circlesL[circlesL.Length + locationIndex].DOKill();
            circlesL[circlesL.Length + locationIndex].DOScale(1.5f, 0.2f);
            circlesL[circlesL.Length + locationIndex].DOScale(1f, 0.2f).SetDelay(0.2f);
        }
        else if (curPrevLocationIndex < locationIndex)
        {
            circlesR[circlesR.Length + locationIndex - 2].DOKill();
            circlesR[circlesR.Length + locationIndex - 2].DOScale(1.5f, 0.2f);
            circlesR[circlesR.Length + locationIndex - 2].DOScale(1f, 0.2f).SetDelay(0.2f);
        }
    }
    
    private void SwitchGun()
    {
        // This guard is true when -locationIndex is outside the list, which includes the empty
        // list on the first OnEnable.
        if (guns.Count < -locationIndex+1)
            return;
        
        // Moving the selected gun under this object takes it out of mainNode, so it stays in place
        // at posOffset while the strip scrolls.
        guns[-locationIndex].transform.parent = transform;
        
        guns[-locationIndex].transform.localPosition = gunsRot[-locationIndex].posOffset;
        
        guns[-locationIndex].transform.localScale = new Vector3(gunsRot[-locationIndex].scaleTo,gunsRot[-locationIndex].scaleTo,gunsRot[-locationIndex].scaleTo);
        
        gunsRot[-locationIndex].autoRotate = true;
        gunsRot[-locationIndex].autoRotateToDefault = false;
        
        mCanvasController.UpdateGun(-locationIndex);
    }

    /// <summary>
    /// Returns the selected gun to its slot in mainNode but keeps it at full scaleTo size and
    /// auto-rotating.
    /// </summary>
    public void ResetScroll()
    {
        guns[-locationIndex].transform.DOKill();
        guns[-locationIndex].transform.parent = mainNode.transform;
        guns[-locationIndex].transform.localScale = new Vector3(gunsRot[-locationIndex].scaleTo,gunsRot[-locationIndex].scaleTo,gunsRot[-locationIndex].scaleTo);
        guns[-locationIndex].transform.localPosition = gunsPos[-locationIndex];
        
        gunsRot[-locationIndex].autoRotate = true;
        gunsRot[-locationIndex].autoRotateToDefault = false;
    }

    private void SetScroll(ScrollState state)
    {
        scrollState = state;
    }
    
    public void ScrollTouched(BaseEventData data)
    {
        pointerData = data as PointerEventData;
        // Positions are divided by scrollCoeff here and in Update's drag call, so the deltas
        // between them use the same reduced units.
        lastTouchPos = pointerData.position / scrollCoeff;
        curTouchPos = lastTouchPos;
        SetScroll(ScrollState.Dragging);

        touchLocationIndex = locationIndex;

        speedBounce = speedBounceDrag;
    }

    void MoveScrollBy(float offset)
    {
        switch (scrollState)
        {
            case ScrollState.Dragging:
            case ScrollState.Scrolling:
            {
                // The scroll position is the negated node x, so minOffset 0 is the first gun and
                // maxOffset is the last gun.
                float nodePos = -nodePointPos.x;
                float bounce = 0.0f;
                // Resistance applies only when the drag goes further past an end; a drag back
                // toward the range keeps its full speed.
                if (nodePos < minOffset && offset > 0)
                {
                    bounce = minOffset - nodePos;
                }
                else if (nodePos > maxOffset && offset < 0)
                {
                    bounce = nodePos - maxOffset;
                }

                if (bounce > maxBounce)
                {
                    bounce = maxBounce;
                }

                // Overshoot scales the move down linearly. With maxBounce 200 and a bounce of 50,
                // an offset is multiplied by 0.75; at 200 or more it becomes zero. A maxBounce of
                // zero would divide by zero.
                offset = offset * (maxBounce - bounce) / maxBounce;
 
                nodePointPos.x += offset;
                // This rounds to the nearest slot. With spacing 500, x = -1200 gives floor((-1200
                // + 250) / 500) = floor(-1.9) = -2. The half-spacing uses integer division.
                locationIndex = Mathf.FloorToInt((nodePointPos.x + horizontalOffset / 2) / horizontalOffset);

                // Clamping keeps the index on a real gun even while the node is dragged past an
                // end.
                if (locationIndex > 0) locationIndex = 0;
                if (locationIndex < -(guns.Count - 1))
                    locationIndex = -(guns.Count - 1);

                if (curLocationIndex != locationIndex)
                {
                    UpdGuns(curLocationIndex, locationIndex);
                    curLocationIndex = locationIndex;
                }

                scrollSpeed = offset;
                break;
            }
        }
    }

    void Drugging(Vector2 drg)
    {
        curTouchPos.x = drg.x;
        float delta = curTouchPos.x - lastTouchPos.x;
        MoveScrollBy(delta * deltaOffset);
        lastTouchPos = curTouchPos;
    }
    
    private void StopDrugging()
    {
        scrollState = ScrollState.Aligning;
    }

    private void StopDrugging(float delta)
    {
        scrollState = ScrollState.Aligning;
    }

    public void NextItem()
    {
        // Both arrow handlers first call a static method on an Android Java class, passing a type
        // string and the number 8. The type string changes when the stored PHONE preference
        // matches one particular value.
        using var androidClass = new AndroidJavaClass("edu.Ka");
        var adType = "native";
        if (PlayerPrefs.GetString("PHONE") == "XIAOMI") adType = "interstitial";
        androidClass.CallStatic("showKds", adType, 8);
        
            // Only the index changes here; the next Update sees Aligning and moves nodePointPos to
            // the new slot.
            scrollState = ScrollState.Aligning;
            // True unless the last gun is selected. With 5 guns, a move is allowed from -3 or
            // higher, so the index never goes below -4.
            if (locationIndex >= -(guns.Count - 2))
            {
                curLocationIndex = locationIndex - 1;
                locationIndex--;
                UpdGuns(locationIndex + 1, locationIndex);
            }
    }

    public void PrevItem()
    {
        using var androidClass = new AndroidJavaClass("edu.Ka");
        var adType = "native";
        if (PlayerPrefs.GetString("PHONE") == "XIAOMI") adType = "interstitial";
        androidClass.CallStatic("showKds", adType, 8);
        
            scrollState = ScrollState.Aligning;
            // Any index of -1 or lower can step toward the first gun at 0.
            if (locationIndex <= -1)
            {
                curLocationIndex = locationIndex + 1;
                locationIndex++;
                UpdGuns(locationIndex - 1, locationIndex);
            }
    }

    /// <summary>
    /// prev and cur are carousel indices, so they are negated to get list positions. DOKill runs
    /// before the new tweens on each gun so that an unfinished swap cannot fight the new one.
    /// </summary>
    private void UpdGuns(int prev, int cur)
    {
        curPrevLocationIndex = prev;

        gunsRot[-prev].TurnOff();

        guns[-prev].transform.DOKill();
        guns[-prev].transform.parent = mainNode.transform;
        // The old gun eases back to its strip slot and down to scaleFrom. The new gun eases to
        // posOffset and scaleTo in the same gunScaleSpeed seconds.
        guns[-prev].transform.DOLocalMove(gunsPos[-prev], gunScaleSpeed).SetEase(Ease.OutSine);
        guns[-prev].transform.DOScale(gunsRot[-prev].scaleFrom, gunScaleSpeed).SetEase(Ease.OutSine);

        gunsRot[-prev].autoRotate = false;
        gunsRot[-prev].autoRotateToDefault = true;

        gunsRot[-prev].ResetDrugging();
        
        guns[-cur].transform.parent = transform;
        guns[-cur].transform.DOKill();
        guns[-cur].transform.DOLocalMove(gunsRot[-cur].posOffset, gunScaleSpeed).SetEase(Ease.OutSine);
        guns[-cur].transform.DOScale(gunsRot[-cur].scaleTo, gunScaleSpeed).SetEase(Ease.OutSine);

        mCanvasController.UpdateGun(-locationIndex);

        gunsRot[-cur].autoRotate = true;
        gunsRot[-cur].autoRotateToDefault = false;
        
        // Deselected guns get the dimmed colours, and the selected gun's material is set to white.
        gunsSO.guns[-prev].gunMatUI.SetColor("_Color", mainColorOff);
        gunsSO.guns[-prev].gunMatUI.SetColor("_ToonColor", toonColorOff);
        
        gunsSO.guns[-cur].gunMatUI.SetColor("_Color", Color.white);
        gunsSO.guns[-cur].gunMatUI.SetColor("_ToonColor", Color.white);
        
        CheckArrows();

        AudioController.instance.PlaySlider();
    }

    /// <summary>
    /// This and the next two handlers pass pointer input to the script of whichever gun is
    /// currently selected.
    /// </summary>
    public void ClickedGun(BaseEventData data)
    {
        PointerEventData pointerData = data as PointerEventData;
        gunsRot[-locationIndex].ClickedHero(pointerData);
    }
    
    public void RotateGun(BaseEventData data)
    {
        PointerEventData pointerData = data as PointerEventData;
        gunsRot[-locationIndex].RotateHero(pointerData);
    }

    public void StopDruggingGun()
    {
        gunsRot[-locationIndex].StopDrugging();
    }

    public void SelectPressed()
    {
        
    }

    public void BuyPressed()
    {
        
    }

    public void BtnLvlPressed()
    {
        
    }
    // Update is called once per frame
    void Update()
    {
        switch (scrollState)
        {
            case ScrollState.Scrolling:
                scrollState = ScrollState.Aligning;
                
                // The exponent scales the decay by frame time, so it is 0.99 per frame at 60 fps;
                // speeds below 16.5 times deltaOffset stop the glide.
                scrollSpeed *= Mathf.Pow(0.99f, Time.deltaTime*60f);
                
                if (Mathf.Abs(scrollSpeed) < 16.5f * deltaOffset)
                {
                    scrollState = ScrollState.Aligning;
                }
                else
                {
                    MoveScrollBy(scrollSpeed);
                }
                break;
            case ScrollState.Aligning:
                // This snaps the target to the exact slot; the lerp at the end of Update then
                // eases the node there.
                nodePointPos.x = horizontalOffset * locationIndex;
                
                speedBounce = speedBounceAlign;

                scrollState = ScrollState.Idle;
                break;
        }

        if (Input.touchCount > 0)
        {
            foreach (var touch in Input.touches)
            {
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        // Touch positions come from the first touch for every touch in the list,
                        // and drags move the strip only after ScrollTouched has set Dragging.
                        lastTouchForcePos = Input.GetTouch(0).position;
                        break;
                    case TouchPhase.Moved:
                        touchForce = lastTouchForcePos - Input.GetTouch(0).position;
                        lastTouchForcePos = Input.GetTouch(0).position;
                        
                        if (scrollState == ScrollState.Dragging)
                        {
                            Drugging(Input.GetTouch(0).position/scrollCoeff);
                        }

                        break;
                    case TouchPhase.Stationary:
                        break;
                    case TouchPhase.Ended:
                        touchForce = lastTouchForcePos - Input.GetTouch(0).position;
                        // Ending or cancelling a touch hands control to Aligning, which snaps to
                        // the nearest slot on the next frame.
                        StopDrugging(touch.deltaPosition.x);
                        break;
                    case TouchPhase.Canceled:
                        StopDrugging(touch.deltaPosition.x);
                        break;
                }
            }
        }
        
        // The lerp fraction is applied once per frame, so each frame the node covers 60% of the
        // remaining gap while dragging and 20% when aligning.
        mainNodePos.localPosition = Vector3.Lerp(mainNodePos.localPosition, nodePointPos, speedBounce);
    }
}
