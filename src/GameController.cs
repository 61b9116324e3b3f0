using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Bloc.ARFramework;

/// <summary>
/// Main Game Controller class, takes care of all the UI interaction as well is a all input, controlling the AR and FreeplayModes as well as camera positioning
/// </summary>
public class GameController : MonoBehaviour
{
    public float swipeDistance;               //The amount the finger will need to have moved before a swipe will register
    [HideInInspector]
    public OrbitCameraController orbitCamController;
    //all of the variables connecting the cameras to the game canvases, as well as all the relevent scene objects
    [Header("Cameras")]
    public Camera uiCamera;                 //the camera for the UI input
    public GameObject freeplayCamera;       //the camera used for the Freeplay Mode 
    public GameObject arCamera;             //the Parent object containing all the AR camera components. 
    public GameObject orbitCameraTarget;    //the camera used for the Freeplay Mode 
    [Header("Image Targets")]
    public GameObject imageTargets;         //the parent of both image target trackers
    public GameObject cylinderTarget;       //the cylinder target, which will be hovering in the air. 
    public GameObject tableTarget;          //the table target, upon which the cylinder target rests
    [Header("AR Mode Components")]
    public ARController arController;          //the reference to the specialised AR Controller. This is a key component and defines how AR behaves. 
    public ARModelController arModelController;

    public GameObject tutorialTarget;         //the tutorial object that tells the user where to find the model.
    [Header("Screen UI Components")]
    public GameObject commonUI;             //this will be a parent of main menu ui, but can be expanded to cover other modes
    public GameObject commonUIinFront;      //ui that needs to be in front of other components
    public GameObject mainMenu;             //main menu ui that appears at app start

    public GameObject tutorialMobile;       //the tutorial ui showing the image targets and signpost
    public GameObject tutorialPC;
    public GameObject controlsTutorialMobile;//small tutorial curves in bottom right hand corner describing how the app should be interacted with
    public GameObject controlsTutorialPC;
    public GameObject popups;               //the popups ui containing all popup contents
    [Header("Side Menu UI")]
    public GameObject sideMenu;             //the collapsing side menu with swappable buttons/states
    public GameObject subMenu;              //the subpopup menu for the thumbnails
    public GameObject arButton;             //"start ar" button - visible only in non-ar modes
    public GameObject arButtonActive;       //"start ar" button highlighted - visible only in AR mode
    public GameObject freePlayButton;       //"start freeplay" button - visible only in AR mode
    public GameObject freePlayButtonActive; //"start freeplay" button highlighted - visible only in freeplay mode
    public GameObject popupButton;          //"open popups" button - visible in all modes except the tutorial
    public GameObject popupButtonActive;    //"open popups" button highlighted - visible only in popup mode
    public GameObject labelButtonOn;        //"labels" button - visible only when labels are on
    public GameObject labelButtonOff;       //"no labels" button - visible only when labels are off
    public GameObject viewportsButton;      //"viewport" button - visible in freeplay without the viewport submenu open
    public GameObject viewportsActive;      //"viewport" button highlighted - visible when viewport submenu open
    public GameObject viewportsStillActiveSubMenuOpen;      //"viewport" indicator button highlighted - visible when viewport submenu open is still the selected one
    public GameObject viewportsStillActiveSubMenuClosed;    //"viewport" indicator button highlighted - visible when viewport submenu is closed but still the selected one
    public GameObject[] dockButtons;        //the buttons on the dock that appear at the top left of the screen, showing the corresponding viewports in freeplay, and tutorial in AR
    [Header("AR Menu UI")]
    [SerializeField] GameObject arMenu;             //the game object holding the UI for rotating the model in AR
    [SerializeField] GameObject lockPlacementButton;//the game object that locks the transform of the model for the ARPlacement mode
    [SerializeField] GameObject unlockPlacementButton;
    [Header("Viewport Label Event Camera")]
    public Canvas labelCanvas;              //the canvas the labels are displayed on, which will be hovering above the 3D mkodels
    [Header("Viewports Sub Menu")]
    public CustomButton[] subMenuButtons;   //the array of 6 popup buttons that appear within the sub menu overlay
    [Header("Tutorial Buttons")]
    public GameObject tutorialButton;       //the non-ar button that changes to the tutorial mode
    public GameObject closeTutorialButton;  //the button the get out of the tutorial mode
    [Header("Popups")]
    public CustomButton[] popupButtons;     //the array of 8 popup buttons that appear within the popup overlay
    public GameObject[] popupContents;      //the array of 8 popup contents arrays, 0 to 7
    [Header("Subpopups")]
    public CustomButton overviewButton;
    public CustomButton benefitsButton;
    public CustomButton experienceButton;
    public GameObject[] popup1SubPopups;    //the array of three subpopup buttons found within popup 1, "overview, "benefits", "experience"
    public GameObject[] popup2SubPopups;    //the array of three subpopup buttons found within popup 2, "overview, "benefits", "experience"
    public GameObject[] popup3SubPopups;    //the array of three subpopup buttons found within popup 3, "overview, "benefits", "experience"
    public GameObject[] popup4SubPopups;    //the array of three subpopup buttons found within popup 4, "overview, "benefits", "experience"
    public GameObject[] popup5SubPopups;    //the array of three subpopup buttons found within popup 5, "overview, "benefits", "experience"
    public GameObject[] popup6SubPopups;    //the array of three subpopup buttons found within popup 6, "overview, "benefits", "experience"
    public GameObject[] popup7SubPopups;    //the array of three subpopup buttons found within popup 7, "overview, "benefits", "experience"
    public GameObject[] popup8SubPopups;    //the array of three subpopup buttons found within popup 8, "overview, "benefits", "experience"
    [Header("Models")]
    public GameObject model;                //the parent object of all models. The AR model is a child, but freeplay and tutorial are in the root to make it easier to position them
    public GameObject labels;               //the parent object of all the models viewport labels
    [Header("Viewport Points")]
    public GameObject accelerometerViewPoint;
    public GameObject DPSViewPoint;
    public GameObject proximityViewPoint;
    public GameObject IgnitionViewPoint;
    public GameObject freeplayViewPoint;
    [Header("Windows Build Toggles")]
    [SerializeField]List<Button> allARButtons;
    [SerializeField]List<Image> arBtnImages;
    [SerializeField]List<Text> arBtnText;
    [SerializeField]List<GameObject> weblinks;
    
    //bools used to track the current mode. 

    //enums to restrict the settings of the various states of the app
    public enum mode
    {
        mainMenuMode,
        tutorialMode,
        popupMode,
        freeplayMode,
        arMode
    }
    
    enum popupMode
    {
        p1, p2, p3, p4, p5, p6, p7, p8
    }
    enum subPopup
    {
        overview,
        benefits,
        experience
    }
    
    enum viewPortTargets
    {
        accelerometer, DPS, proximity, ignition, freeplay
    }
    viewPortTargets currentViewPortTarget = viewPortTargets.freeplay;
    public mode currentMode;
    popupMode currentPopupMode;
    subPopup currentSubPopup;
    OrbitCameraController freeplayCameraController;

    bool targetFoundImage = false;
    bool arePopupsOn = false;
    bool isSubMenuOpen = false;

    bool areLabelsOn = true;
    bool isViewPortSelected = false;
    bool viewPortSelected = false;
    bool wasArModeOn = false;

    bool resetButtonShouldBeOn = false;

    bool touchRemoved = false;
    bool modelRotating = false;

    // You have to use these floats to store the current rotation degrees for everything to work WEIRD.
    private float xDeg;
    private float xDegCylinder;
    private float currentXDegCylinder;
    private Quaternion currentRotation;
    private Quaternion desiredRotation;
    private Quaternion rotation;

    CameraPoint selectedPoint;

    float desiredScale = 1f;
    bool interactionEnabled = true;
    bool firstPress = true;

    private Vector3 dragStartPosition;
    private bool dragEnabled;
    private float rotateThreshold = 8f;
    private bool resettingScale = false;

    private int arCamerUpdate = 0;

    bool isMobileBuild = true;
    string camPermissionPref = "camPermissionPref";

    private void Awake()
    {
        // Off a mobile device Initialize dims and disables the AR buttons and hides the weblinks,
        // and UpdateModes shows the PC tutorial and controls.
        isMobileBuild = Application.isMobilePlatform;
    }

    void Start()
    {
        Application.targetFrameRate = 60;
        // Initialize must run before UpdateModes, because UpdateModes reads isMobileBuild to
        // choose between the mobile and PC tutorial objects.
        Initialize();
        UpdateModes();
        UpdateSubPopupButtons();
        UpdatePopupContent();
        // Assumes dockButtons has at least two entries: index 0 is the reset button and index 1 is
        // the viewport indicator.
        dockButtons[1].SetActive(isViewPortSelected);
        if (!imageTargets.activeSelf)
        {
            imageTargets.SetActive(true);
        }
        // Must be assigned before SetViewport, which calls SetRotationSettings and Reset on this
        // reference.
        freeplayCameraController = freeplayCamera.GetComponent<OrbitCameraController>();
        // Sets selectedPoint before the first Update; Update reads selectedPoint.transform every
        // frame and would throw while it is null.
        SetViewport(viewPortTargets.freeplay);

        // Runs after UpdatePopupContent and turns on the overview child of every popup, so each
        // popup opens on its overview once its content object is shown.
        InitalisePopupsOnStart();

    }

    // Just in case we need to do some key initialise sets in the inspector
    void Initialize()
    {
        // Alpha given to AR button images and text when AR is unavailable, so they look greyed out
        // as well as being non-interactable.
        float alpha = 0.15f;


        foreach (Button btn in allARButtons)
        {
            btn.interactable = isMobileBuild;
        }

        foreach (Image img in arBtnImages)
        {
            var temp = img.color;
            temp.a = isMobileBuild ? 1f : alpha;
            img.color = temp;
        }

        foreach (Text txt in arBtnText)
        {
            var temp = txt.color;
            temp.a = isMobileBuild ? 1f : alpha;
            txt.color = temp;
        }

        foreach (GameObject go in weblinks)
        {
            go.SetActive(isMobileBuild);
        }

    }

    // Opens full Target User guide PDF URL
    public void OpenURL()
    {
        Application.OpenURL("http://www.studio-downloads.example/downloads/target-gturbine.pdf");
    }

    /// <summary>
    /// Method to be used when identifying the viewport by number
    /// </summary>
    /// <param name="view"></param>
    public void SetViewport(int view)
    {
        // The index maps straight onto viewPortTargets, so the order of subMenuButtons must match
        // accelerometer, DPS, proximity, ignition, freeplay. With view 1, only button 1 is
        // highlighted and the camera goes to DPS.
        for (int i = 0; i < subMenuButtons.Length; i++)
        {
            if (i == view)
            {
                subMenuButtons[view].ModifyButton(true);
            }
            else
            {
                subMenuButtons[i].ModifyButton(false);
            }
        }
        // Out-of-range values are not rejected here; they reach the default case of the switch.
        SetViewport((viewPortTargets)view);
    }

    /// <summary>
    /// Method to be called when changing the camera settings
    /// </summary>
    /// <param name="view"></param>
    void SetViewport(viewPortTargets view)
    {
        isViewPortSelected = true;
        currentViewPortTarget = view;
        // Drives dockButtons[1]: the indicator only shows for a specific viewpoint, never for
        // plain freeplay.
        viewPortSelected = currentViewPortTarget == viewPortTargets.freeplay ? false : true;

        // Snaps the orbit camera back before the new point's settings are applied, so the camera
        // does not ease away from the old view.
        ResetCameraInstant();
        //set the viewport
        switch (currentViewPortTarget)
        {
            case viewPortTargets.accelerometer:
                selectedPoint = accelerometerViewPoint.GetComponent<CameraPoint>();

                break;
            case viewPortTargets.DPS:
                selectedPoint = DPSViewPoint.GetComponent<CameraPoint>();
                break;
            case viewPortTargets.proximity:
                selectedPoint = proximityViewPoint.GetComponent<CameraPoint>();
                break;
            case viewPortTargets.ignition:
                selectedPoint = IgnitionViewPoint.GetComponent<CameraPoint>();
                break;
            case viewPortTargets.freeplay:
                selectedPoint = freeplayViewPoint.GetComponent<CameraPoint>();
                // Freeplay counts as having no viewport selected, and it also closes the submenu
                // and starts a smooth camera reset.
                isViewPortSelected = false;
                OpenCloseSubMenu(false);
                ResetCamera();
                break;
            // selectedPoint keeps its previous value here, and the calls below still run with that
            // older point.
            default:
                Debug.LogWarning("Viewport camera point not set or doesn't exist");
                break;
        }

        // Each CameraPoint carries its own orbit limits, start angles and speeds, so switching
        // viewpoint re-clamps the orbit controller.
        freeplayCameraController.SetRotationSettings(selectedPoint.rotationRangeMin, selectedPoint.rotationRangeMax, selectedPoint.rotationStartAngles,
            selectedPoint.rotationSpeedMaxDist, selectedPoint.rotationSpeedMinDist, selectedPoint.rotationSpeedYAxisScaler);

        freeplayCameraController.SetZoomSettings(selectedPoint.zoomDistanceMin, selectedPoint.zoomDistanceMax, selectedPoint.zoomStartDistance,
            selectedPoint.zoomSpeedMinDist, selectedPoint.zoomSpeedMaxDist);
        freeplayCameraController.panEnabled = selectedPoint.panEnabled;

        // Reset after the new settings, so the camera starts from this point's start angles and
        // zoom distance.
        freeplayCameraController.Reset();
        UpdateSideMenuButtons();
    }

    /// <summary>
    /// Method to show and hide the scene and UI objects according to the current mode
    /// </summary>
    void UpdateModes()
    {
        //check the mode we're in
        bool isAR = currentMode == mode.arMode ? true : false;
        bool isFreeplay = currentMode == mode.freeplayMode ? true : false;
        bool isMainMenu = currentMode == mode.mainMenuMode ? true : false;
        bool isTutorial = currentMode == mode.tutorialMode ? true : false;
        bool isPopup = currentMode == mode.popupMode ? true : false;


        // The world-space label canvas needs the camera that is currently rendering, otherwise
        // label raycasts and sorting use a disabled camera.
        if (isAR)
        {
            labelCanvas.worldCamera = arCamera.GetComponentInChildren<Camera>();
        }
        else
        {
            labelCanvas.worldCamera = freeplayCamera.GetComponent<Camera>();
        }

        //set all the relevant game objects to be either on or off according to the current mode and play state
        commonUI.SetActive(isMainMenu || isTutorial);
        commonUIinFront.SetActive(isMainMenu || isTutorial);
        mainMenu.SetActive(isMainMenu);
        tutorialMobile.SetActive(isMobileBuild && isTutorial);
        tutorialPC.SetActive(!isMobileBuild && isTutorial);
        controlsTutorialMobile.SetActive(isMobileBuild && isFreeplay);
        controlsTutorialPC.SetActive(!isMobileBuild && isFreeplay);
        popups.SetActive(isPopup);
        sideMenu.SetActive(isFreeplay || isAR);
        subMenu.SetActive(isFreeplay || isAR);
        // The image-target objects are only shown while in AR.
        cylinderTarget.SetActive(isAR);
        tableTarget.SetActive(isAR);
        tutorialButton.SetActive(!isTutorial);
        closeTutorialButton.SetActive(isTutorial);

        UpdateSideMenuButtons();
    }

    /// <summary>
    /// Method to update the visibility of the collapsing side menu buttons
    /// </summary>
    void UpdateSideMenuButtons()
    {
        arButton.SetActive(currentMode != mode.arMode);
        arButtonActive.SetActive(currentMode == mode.arMode);
        freePlayButton.SetActive(currentMode != mode.freeplayMode);
        freePlayButtonActive.SetActive(currentMode == mode.freeplayMode);
        labelButtonOn.SetActive(!areLabelsOn);
        labelButtonOff.SetActive(areLabelsOn);

        viewportsButton.SetActive(!isSubMenuOpen && currentViewPortTarget == viewPortTargets.freeplay);
        viewportsActive.SetActive(isSubMenuOpen && currentViewPortTarget == viewPortTargets.freeplay);
        arMenu.SetActive(currentMode == mode.arMode);

        // Outside AR, the "still active" indicators follow the submenu state whenever a
        // non-freeplay viewpoint is selected.
        if (currentMode != mode.arMode)
        {
            viewportsStillActiveSubMenuOpen.SetActive(isSubMenuOpen && !(currentViewPortTarget == viewPortTargets.freeplay));
            viewportsStillActiveSubMenuClosed.SetActive(!isSubMenuOpen && !(currentViewPortTarget == viewPortTargets.freeplay));
        }

        dockButtons[1].SetActive(viewPortSelected);

        // In AR the viewport button is forced visible but dimmed to 0.2 alpha and made
        // unclickable, overriding the states set above.
        if (currentMode == mode.arMode)
        {
            viewportsStillActiveSubMenuOpen.SetActive(false);
            viewportsStillActiveSubMenuClosed.SetActive(false);
            viewportsButton.SetActive(true);
            viewportsButton.GetComponent<Button>().enabled = false;
            viewportsButton.GetComponent<Image>().color = new Color(1f, 1f, 1f, .2f);
        }
        else
        {
            // Restores the button after leaving AR, because the AR branch changed the component
            // state rather than visibility.
            viewportsButton.GetComponent<Button>().enabled = true;
            viewportsButton.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Turn the labels on and off
    /// </summary>
    public void ToggleLabels()
    {
        areLabelsOn = !areLabelsOn;
        labelButtonOn.SetActive(!areLabelsOn);
        labelButtonOff.SetActive(areLabelsOn);
        labels.SetActive(areLabelsOn);
    }

    /// <summary>
    /// dynamically moving/re-stacking the active dock buttons
    /// </summary>
    public void Update_DockButtons()
    {
        // Stacks the active dock buttons 200 units apart in array order and skips hidden ones.
        // With buttons 0 and 2 active, they sit at y 0 and y 200.
        Vector3 offset = Vector3.zero;
        for (int i = 0; i < dockButtons.Length; i++)
        {
            if (dockButtons[i].activeSelf)
            {
                dockButtons[i].transform.localPosition = offset;
                offset = new Vector3(offset.x, offset.y + 200, offset.z);
            }
        }
    }

    /// <summary>
    /// Update the visibility of each popup's contents
    /// </summary>
    public void UpdatePopupContent()
    {
        //one by one the popups are checked to see if they should be visible. This is achieved through a combination of what popup was selected, 
        //and what subpopup (overview, benefits, experience) is selected. 
        ProcessPopupContent(ref popup1SubPopups, popupMode.p1);
        ProcessPopupContent(ref popup2SubPopups, popupMode.p2);
        ProcessPopupContent(ref popup3SubPopups, popupMode.p3);
        ProcessPopupContent(ref popup4SubPopups, popupMode.p4);
        ProcessPopupContent(ref popup5SubPopups, popupMode.p5);
        ProcessPopupContent(ref popup6SubPopups, popupMode.p6);
        ProcessPopupContent(ref popup7SubPopups, popupMode.p7);
        ProcessPopupContent(ref popup8SubPopups, popupMode.p8);

    }
    /// <summary>
    /// Expects three entries in the order overview, benefits, experience. At most one child across
    /// all popups is active at a time.
    /// </summary>
    private void ProcessPopupContent(ref GameObject[] goArray, popupMode popupMode)
    {
        goArray[0].SetActive(currentPopupMode == popupMode && currentSubPopup == subPopup.overview ? true : false);
        goArray[1].SetActive(currentPopupMode == popupMode && currentSubPopup == subPopup.benefits ? true : false);
        goArray[2].SetActive(currentPopupMode == popupMode && currentSubPopup == subPopup.experience ? true : false);

    }

    // Updates the reset button, AR input and dock buttons, and moves the orbit target towards the selected viewpoint
    void Update()
    {
        Update_ResetButton();
        Update_ARCameraInput();

        Update_DockButtons();
        // Eases the orbit pivot toward the chosen viewpoint; the factor 6·deltaTime gives
        // frame-rate-independent smoothing that never quite overshoots.
        orbitCameraTarget.transform.position = Vector3.Slerp(orbitCameraTarget.transform.position, selectedPoint.transform.position, Time.deltaTime * 6f);
    }

    public void ButtonAR()
    {

        // Only iOS asks for camera permission here; every other platform goes straight into AR.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Application.HasUserAuthorization(UserAuthorization.WebCam))
            {
                // Has user authorization for this app
                ContinueAR();
            }
            else
            {
                // Does not have user authorization
                if (!PlayerPrefs.HasKey(camPermissionPref))
                {
                    // The callback runs after the prompt closes; permission is checked again
                    // because completion does not mean it was granted.
                    Application.RequestUserAuthorization(UserAuthorization.WebCam).completed += operation => {
                        PlayerPrefs.SetInt(camPermissionPref, 1);

                        if (Application.HasUserAuthorization(UserAuthorization.WebCam))
                        {
                            // Has user authorization for this app
                            ContinueAR();
                        }
                        else
                        {
                            Debug.Log("Camera permission not granted. AR cannot be enabled.");
                            ButtonFreeplay();
                        }
                    };
                }
                else
                {
                    // Falls back to freeplay first so the app is in a usable mode when the user
                    // returns from settings.
                    ButtonFreeplay();
                    Application.OpenURL("app-settings:");
                }

            }



        }
        else
        {
            // Camera permission request not needed on this platform
            ContinueAR();
        }


    }

    void ContinueAR()
    {
        currentMode = mode.arMode;
        // Remembered so that closing the popups returns to AR rather than freeplay.
        wasArModeOn = true;
        UpdateModes();
        // UpdateModes must run first, because UpdateARMode reads currentMode to switch cameras.
        UpdateARMode(true);
        UpdateSideMenuButtons();
    }

    public void ButtonFreeplay()
    {
        currentMode = mode.freeplayMode;
        wasArModeOn = false;
        UpdateModes();
        UpdateARMode(false);
        UpdateSideMenuButtons();
    }
    public void ButtonTutorial()
    {
        currentMode = mode.tutorialMode;
        UpdateModes();
    }
    public void ButtonMainMenu()
    {
        currentMode = mode.mainMenuMode;
        UpdateModes();
    }

    public void ToggleARPlacementMode(bool enablePlacement)
    {
        if (arModelController)
        {
            arModelController.PlacementMode = enablePlacement;
        }

        lockPlacementButton.SetActive(enablePlacement);
        unlockPlacementButton.SetActive(!enablePlacement);
    }

    public void ButtonOpenPopups()
    {
        // Hides the AR "find the target" hint while popups cover the screen; targetFoundImage is
        // cleared so tracking has to report the target again.
        if (tutorialTarget.activeSelf)
        {
            tutorialTarget.SetActive(false);
        }
        currentMode = mode.popupMode;
        UpdateModes();
        targetFoundImage = false;
    }
    public void ButtonClosePopups()
    {
        // Returns to whichever viewing mode was active before the popups opened, and always
        // reopens on the overview tab.
        currentMode = wasArModeOn ? mode.arMode : mode.freeplayMode;
        ButtonSubPopup(0);
        UpdateModes();

        if (wasArModeOn)
        {
            // Restores the target hint hidden by ButtonOpenPopups while tracking has not yet found
            // the target again.
            UpdateModelVisibility();
        }
    }

    /// <summary>
    /// Set the current subpopup dependent on the button pressed
    /// </summary>
    /// <param name="subPopupNumber"></param>
    public void ButtonSubPopup(int subPopupNumber)
    {
        switch (subPopupNumber)
        {
            case 0:
                currentSubPopup = subPopup.overview;
                break;
            case 1:
                currentSubPopup = subPopup.benefits;
                break;
            // Any value other than 0 or 1 selects experience.
            default:
                currentSubPopup = subPopup.experience;
                break;
        }
        UpdatePopupContent();
        UpdateSubPopupButtons();
    }

    /// <summary>
    /// Method to call when opening or closing the viewport submenu overlay
    /// </summary>
    /// <param name="openSubMenu">Bool telling if the sub menu should open or close</param>
    public void OpenCloseSubMenu(bool openSubMenu)
    {
        isSubMenuOpen = openSubMenu;
        subMenu.GetComponent<SlideMenu>().OpenCloseMenu(openSubMenu);
        UpdateSideMenuButtons();
    }

    public void ToggleARMenu(bool isARModelVisible)
    {
        arMenu.SetActive(isARModelVisible);
    }

    #region POPUPS
    
    #region SubPopups

    /// <summary>
    /// Method to update which subpopup button is selected, allowing the active subpopup to be renedered
    /// </summary>
    public void UpdateSubPopupButtons()
    {
        overviewButton.ModifyButton(currentSubPopup == subPopup.overview, _disableOnSelect: true);
        benefitsButton.ModifyButton(currentSubPopup == subPopup.benefits, _disableOnSelect: true);
        experienceButton.ModifyButton(currentSubPopup == subPopup.experience, _disableOnSelect: true);
    }


    #endregion
    public void CloseSubMenuButRetainViewPorts()
    {
        // Forces the closed-submenu indicator on even for freeplay; the UpdateSideMenuButtons call
        // inside OpenCloseSubMenu then recomputes it outside AR.
        viewportsStillActiveSubMenuClosed.SetActive(true);
        viewportsStillActiveSubMenuOpen.SetActive(false);
        OpenCloseSubMenu(false);
    }

    void InitalisePopupsOnStart()
    {
        // Assumes popupContents is at least as long as popupButtons.
        for (int i = 0; i < popupButtons.Length; i++)
        {
            if (i == 0)
            {
                popupButtons[i].ModifyButton(true);
                popupContents[0].SetActive(true);
            }
            else
            {
                popupButtons[i].ModifyButton(false);
                popupContents[i].SetActive(false);
            }
        }

        popup1SubPopups[0].SetActive(true);
        popup2SubPopups[0].SetActive(true);
        popup3SubPopups[0].SetActive(true);
        popup4SubPopups[0].SetActive(true);
        popup5SubPopups[0].SetActive(true);
        popup6SubPopups[0].SetActive(true);
        popup7SubPopups[0].SetActive(true);
        popup8SubPopups[0].SetActive(true);


    }
    public void ChangePopup(int popupNumber)
    {
        // Every popup switch resets to the overview tab.
        ButtonSubPopup(0);
        switch (popupNumber)
        {
            case 0:
                currentPopupMode = popupMode.p1;
                break;
            case 1:
                currentPopupMode = popupMode.p2;
                break;
            case 2:
                currentPopupMode = popupMode.p3;
                break;
            case 3:
                currentPopupMode = popupMode.p4;
                break;
            case 4:
                currentPopupMode = popupMode.p5;
                break;
            case 5:
                currentPopupMode = popupMode.p6;
                break;
            case 6:
                currentPopupMode = popupMode.p7;
                break;
            case 7:
                currentPopupMode = popupMode.p8;
                break;
        }
        for (int i = 0; i < popupButtons.Length; i++)
        {
            popupButtons[i].ModifyButton(popupNumber == i);
            popupContents[i].SetActive(popupNumber == i ? true : false);
        }
        UpdatePopupContent();
    }
    #endregion

    /// <summary>
    /// Menthod to open a web url
    /// </summary>
    /// <param name="url">The target url</param>
    public void OpenWebPage(string url)
    {
        Application.OpenURL(url);
    }

    // This enables either AR Mode or Freeplay Mode depending on the bool.
    public void UpdateARMode(bool arModeOn)
    {
        ResetModel();
        UpdateModelVisibility();
        ResetCameraInstant();
        // The freeplay camera and the AR camera rig are never meant to render together, so each is
        // on only in its own mode.
        freeplayCamera.gameObject.SetActive(currentMode != mode.arMode);
        arCamera.SetActive(currentMode == mode.arMode);
        arController.gameObject.SetActive(currentMode == mode.arMode);
        // Not checked before the SetActive call above, so a missing arController throws there
        // before this check is reached.
        if (arController)
        {
            arController.IsAR = arModeOn;
        }

        if (arModelController)
        {
            // Ensure state of AR menu is accurate wrt UI
            arMenu.SetActive(arModelController.ModelPlaced);
        }

    }

    //switches of the tutorial when either of the ar targets are found
    public void TargetWasFound(string targetName)
    {
        // Found and lost ignore the target name, so with two targets, losing either one shows the
        // hint even if the other is still tracked.
        targetFoundImage = true;
        UpdateModelVisibility();
    }

    //switches on the tutorial when either of the ar targets are lost
    public void TargetWasLost(string targetName)
    {
        targetFoundImage = false;
        UpdateModelVisibility();
    }

    //method to update the visibility of the model when in AR mode
    public void UpdateModelVisibility()
    {
        tutorialTarget.SetActive(currentMode == mode.arMode && !targetFoundImage ? true : false);
    }

    #region AR
    // Tracks the touch/mouse press state for drag and UI interaction in AR
    private void Update_ARCameraInput()
    {
        // Does nothing until a target is tracked, and never in freeplay.
        if (!targetFoundImage || currentMode == mode.freeplayMode)
        {
            return;
        }

        // Get the first finger touch (or desktop mouse)
        Vector3 touch0 = Input.touchCount >= 1 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;

        // Block for when a single touch input (or desktop mouse)
        {
            // First press, store start position for drag/rotate
            {
                if (firstPress)
                {
                    dragStartPosition = touch0;
                }
            }

            // Perform raycast to determine if UI itme has been selected
            {
                // A physics hit from the UI camera counts as pressing a UI element. Interaction
                // stays blocked until every touch and button is released.
                Ray ray = uiCamera.ScreenPointToRay(touch0);
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit, Mathf.Infinity))
                {
                    // You have pressed a UI element - of course! You clever user, you!
                    // Block all movement until button released...
                    if (firstPress)
                        interactionEnabled = false;
                }
            }
        }

        // Work out whether drag is occurring!
        {
            Vector3 touch = Input.touchCount >= 1 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;

            // If not configured already, check distance to determine if drag/rotate is occurring
            if (!dragEnabled)
            {
                float dist = Vector3.Distance(dragStartPosition, touch);
                // The drag threshold is 8 pixels; once it is passed, drag stays on until release.
                dragEnabled = dist > rotateThreshold ? true : false;
            }
        }

        // Cleared after the first frame, so the start position and UI block are captured only at
        // the moment of the press.
        firstPress = false;

        // Block for when all touches are ended
        if (!Input.GetMouseButton(0) && Input.touchCount == 0)
        {
            interactionEnabled = true;
            firstPress = true;
            dragEnabled = false;
        }

        // You have to do this at the end of Update()
        currentRotation = model.transform.rotation;

        ++arCamerUpdate;
    }


    void ResetModel()
    {
        desiredScale = 1f;
        model.transform.localScale = Vector3.one;
        xDeg = 0;
        desiredRotation = Quaternion.Euler(0, xDeg, 0);
        currentRotation = desiredRotation;
        tableTarget.transform.eulerAngles = new Vector3(0f, 0f, 0f);
        // The cylinder target rests rotated 90° on Z as its default pose.
        cylinderTarget.transform.eulerAngles = new Vector3(0f, 0f, 90f);

    }
    public void ResetCamera()
    {
        if (currentMode != mode.arMode)
        {
            freeplayCamera.GetComponent<OrbitCameraController>().Reset();
        }
        else
        {
            desiredScale = 1f;
            xDeg = 0;
            desiredRotation = Quaternion.Euler(0, xDeg, 0);

            // Moves the cylinder angle 180° back toward zero rather than straight to it. With 270
            // the new value is 90.
            if (xDegCylinder % 360f > 0)
            {
                xDegCylinder -= 180f;
            }
            else if (xDegCylinder % 360f < 0)
            {
                xDegCylinder += 180f;
            }
        }
        resetButtonShouldBeOn = false;
        UpdateResetButton();
    }
    void ResetCameraInstant()
    {
        if (currentMode != mode.arMode)
        {
            freeplayCamera.GetComponent<OrbitCameraController>().InstantReset();
        }
        else
        {
            desiredScale = 1f;
            xDeg = 0;
            desiredRotation = Quaternion.Euler(0, xDeg, 0);
            currentRotation = Quaternion.Euler(0, xDeg, 0);
        }
        resetButtonShouldBeOn = false;
        UpdateResetButton();
    }
    void Update_ResetButton()
    {
        //if in AR mode show the return to start position button if the model is not in the default position
        if (currentMode == mode.arMode)
        {

            // The AR reset button is only raised when a target is tracked and the scale or
            // rotation differs from the defaults; it is never lowered here.
            if (targetFoundImage && currentMode == mode.arMode && (desiredScale != 1f || xDeg != 0f))
            {
                resetButtonShouldBeOn = true;
                UpdateResetButton();
            }
        }
        //if in freeplay mode show the return to start position button if the model is not in the default position
        else
        {
            //this just tells if the orthographic and pan (on X and Z axes) need to cause the button to show
            if (freeplayCamera.GetComponent<OrbitCameraController>().CameraHasMoved())
            {
                resetButtonShouldBeOn = true;
                UpdateResetButton();
            }
        }
    }
    void UpdateResetButton()
    {
        //in AR you need to factor tracking to allow to model to fully reset,which is done by use a boolean
        bool tracking = targetFoundImage || currentMode != mode.arMode ? true : false;
        //the second check in AR mode you need to check if the model is not at its default rotation on the x axis
        bool rotating = xDegCylinder % 360f == 0f ? false : true;

        //update the visibility of the restart button in freeplay mode
        if (currentMode == mode.freeplayMode)
        {
            dockButtons[0].SetActive(tracking && resetButtonShouldBeOn ? true : false);
        }
        else if (currentMode == mode.arMode)
        {
            // In AR the button needs a tracked target, together with either a pending reset or a
            // rotated cylinder.
            dockButtons[0].SetActive(targetFoundImage && resetButtonShouldBeOn || targetFoundImage && rotating);
        }
    }
    #endregion
}
