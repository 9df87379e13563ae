/*
 * Runs the AR showcase screen in one of two modes: scanning Vuforia targets, or a photo mode that
 * places the scanned model in front of the camera and takes screenshots. Awake finds the buttons
 * by their paths and wires up their clicks. Choosing photo mode swaps the visible buttons, hides
 * the models under the tagged targets, and loads a copy of the first recorded target's model as a
 * child of the AR camera. Taking a photo hides the buttons, captures and saves the screen, opens a
 * preview panel and then restores the buttons. Back returns from photo mode to scanning, and from
 * scanning loads the Lobby.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using System.Linq;
using Scene;
using System.Collections.Generic;

public class UI_ShowManager : MonoBehaviour
{
    public GameObject _arCamera_obj;
    public Transform _uiCanvas;

    public enum Model
    {
        Scanr,

        Photo
    }

    public GameObject _alltag;
    private GameObject _back_obj;
    private GameObject _model_obj;
    private GameObject _takePhoto_obj;
    private GameObject _changeCamera_obj;

    private bool _isFrontCamera;
    internal Model _currenModel;
    /// <summary>
    /// Only the first entry is used, and the list is emptied after each placement.
    /// </summary>
    internal List<GameObject> _currenTargets = new List<GameObject>();
    void Awake()
    {
        _back_obj = transform.Find("Canvas/Panel/Back_Button").gameObject;
        _back_obj.GetComponent<Button>().onClick.AddListener(Btn_Back);
        _model_obj = transform.Find("Canvas/Panel/PhotoModel_Button").gameObject;
        _model_obj.GetComponent<Button>().onClick.AddListener(Btn_SelectPhotoModel);
        _takePhoto_obj = transform.Find("Canvas/photo_panel/takePhoto_Button").gameObject;
        _takePhoto_obj.GetComponent<Button>().onClick.AddListener(Btn_TakePhoto);
        _changeCamera_obj = transform.Find("Canvas/photo_panel/ChangeCamera_Button").gameObject;
        _changeCamera_obj.GetComponent<Button>().onClick.AddListener(Btn_ChangeCamera);



    }

    void Start()
    {
        // Records the starting direction so that the switch button toggles from the camera's real
        // state.
        _isFrontCamera = CameraDevice.Instance.GetCameraDirection() == CameraDevice.CameraDirection.CAMERA_FRONT;
        _currenModel = Model.Scanr;
        SetUI(false);
    }

    public void SetARCameraContent()
    {
        if (_currenTargets.Count >= 1)
        {
            // Moves the detected object itself under the camera with its touch controls enabled,
            // unlike SetTest, which spawns a copy with them off.
            GameObject _actor_obj = _currenTargets.FirstOrDefault();
            _actor_obj.SetActive(true);
            _actor_obj.transform.SetParent(_arCamera_obj.transform, true);
            _actor_obj.transform.localPosition = new Vector3(0,0,0);
            _actor_obj.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            _actor_obj.transform.localRotation = Quaternion.AngleAxis(180, Vector3.up);
            _actor_obj.GetComponent<TouchScaleByTwoFingers>().enabled = true;
            _actor_obj.GetComponent<TouchRotateByOneFinger>().enabled = true;
            _currenTargets.Clear();
        }
    }

    public void SetTest()
    {
        if (_currenTargets.Count >= 1)
        {
            //测试关闭扫描到的模型
            for (int i = 0; i < _alltag.transform.childCount; i++)
            {
                // Only the first child of each tagged target is hidden, and only when it has one.
                if (_alltag.transform.GetChild(i).childCount > 0)
                {
                    _alltag.transform.GetChild(i).GetChild(0).gameObject.SetActive(false);
                }
            }


            //生成当前扫描到的模型
            string _actor_name = _currenTargets.FirstOrDefault().name.Remove(4, 7);
            // The prefab name is the target name with the seven characters from index 4 removed,
            // so target names need at least 11 characters.
            GameObject _actor_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Show/Actor/" + _actor_name));
            _actor_obj.transform.SetParent(_arCamera_obj.transform, true);
            _actor_obj.transform.localPosition = new Vector3(0, 0, 0);
            _actor_obj.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            _actor_obj.transform.localRotation = Quaternion.AngleAxis(180, Vector3.up);
            // The touch controls are added but left disabled, with their rotation features off.
            TouchScaleByTwoFingers _scaleByTwoFingers = _actor_obj.AddComponent<TouchScaleByTwoFingers>();
            TouchRotateByOneFinger _rotateByOneFinger = _actor_obj.AddComponent<TouchRotateByOneFinger>();
            _scaleByTwoFingers.canRotate = false;
            _scaleByTwoFingers.enabled = false;
            _rotateByOneFinger.autoRotate = false;
            _rotateByOneFinger.enabled = false;
            _currenTargets.Clear();
        }
    }

    public void Btn_SelectPhotoModel()
    {
        _currenModel = Model.Photo;
        SetUI(true);
        SetTest();
    }

    private void SwitchCamera(bool toFront)
    {
        var desiredDirection = toFront ? CameraDevice.CameraDirection.CAMERA_FRONT : CameraDevice.CameraDirection.CAMERA_DEFAULT;
        // Changing direction takes a full stop, deinit, init and start cycle of the camera.
        CameraDevice.Instance.Stop();
        CameraDevice.Instance.Deinit();
        CameraDevice.Instance.Init(desiredDirection);
        CameraDevice.Instance.Start();
    }

    public void Btn_ChangeCamera()
    {
        _isFrontCamera = !_isFrontCamera;
        SwitchCamera(_isFrontCamera);
    }

    public void Btn_TakePhoto()
    {
        // The buttons are hidden so they stay out of the screenshot; ScreenShotFinish shows them
        // again.
        _takePhoto_obj.SetActive(false);
        _changeCamera_obj.SetActive(false);
        _back_obj.SetActive(false);

        BTool.ScreenShot(ScreenShotFinish);
    }

    private void ScreenShotFinish(Texture2D texture, byte[] bytes)
    {
        BTool.SaveToPhotoFolder(bytes);
        ShowPhoto(texture, bytes);

        _takePhoto_obj.SetActive(true);
        _changeCamera_obj.SetActive(true);
        _back_obj.SetActive(true);
    }

    private void ShowPhoto(Texture2D texture, byte[] bytes)
    {
        GameObject _imgPanel_obj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Show/img_Panel"));
        _imgPanel_obj.transform.SetParent(_uiCanvas, false);
        _imgPanel_obj.transform.localPosition = Vector3.zero;
        _imgPanel_obj.transform.localRotation = Quaternion.identity;

        UI_ShowImgItem _item = _imgPanel_obj.GetComponent<UI_ShowImgItem>();
        _item.Init(texture,bytes);
    }

    private void SetUI(bool isPhoto)
    {
        _takePhoto_obj.SetActive(isPhoto);
        _changeCamera_obj.SetActive(isPhoto);

        _model_obj.SetActive(!isPhoto);
    }

    public void Btn_Back()
    {
        // The two checks run one after the other, but only one can match, because the first does
        // not change the mode.
        if (_currenModel == Model.Scanr)
        {
            SceneManager.Instance.LoadScene(SceneManager.SceneEnum.Lobby);
        }

        if (_currenModel == Model.Photo)
        {
            _currenModel = Model.Scanr;
            ClearObj();
            SetUI(false);
        }

    }

    public void ClearObj()
    {
        // Only the first child is destroyed, which is the placed model as long as nothing else is
        // parented to the camera.
        if (_arCamera_obj.transform.childCount > 0)
        {
            Destroy(_arCamera_obj.transform.GetChild(0).gameObject);
        }
    }
}
