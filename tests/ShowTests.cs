// The Show scene: card figures, photo mode, sharing, cloud recognition, autofocus.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Vuforia;
using Xunit;

public class ShowTests
{
    /// <summary>
    /// Binding flags for reading the scene classes' private instance fields.
    /// </summary>
    const BindingFlags Inner = BindingFlags.Instance | BindingFlags.NonPublic;
    const string Refused = "该卡片未激活";

    // The state a passed activation check leaves (TrackableListener.OnTrackingFound): the figure under its target, listed.
    static GameObject Placed(string id)
    {
        var target = GameObject.Find("ImageTargets/" + id);
        var figure = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Show/Actor/" + id));
        figure.AddComponent<TouchScaleByTwoFingers>().enabled = false;
        figure.AddComponent<TouchRotateByOneFinger>().enabled = false;
        figure.transform.SetParent(target.transform, false);
        typeof(TrackableListener).GetField("_actor_obj", Inner).SetValue(target.GetComponent<TrackableListener>(), figure);
        Listed().Add(figure);
        return figure;
    }

    /// <summary>
    /// The field holds a reference to the manager's own list, so adding to the list it returns
    /// changes the list the scene uses.
    /// </summary>
    static List<GameObject> Listed()
    {
        return (List<GameObject>)typeof(UI_ShowManager).GetField("_currenTargets", Inner).GetValue(Host.Live<UI_ShowManager>());
    }

    static Transform Camera() { return GameObject.Find("ARCamera").transform; }

    [Fact]
    public void UnactivatedCardsRaiseTheAlertAndShowNoFigure()
    {
        Host.Boot("Show");
        Host.Do("card show 1001", "press DialogAlert BtnCloseCli", "card show 1003");
        Assert.Contains(Refused, Host.Screen());
        Assert.Equal(0, GameObject.Find("ImageTargets/1001").transform.childCount);
        Assert.Equal(0, GameObject.Find("ImageTargets/1003").transform.childCount);
        Assert.Empty(Listed());
    }

    [Fact]
    public void LostFiguresHideAndTheLastIsKeptUnderTheCamera()
    {
        Host.Boot("Show");
        Host.Do("card show 1001");
        var a = Placed("1001");
        Host.Do("card show 1003");
        var b = Placed("1003");
        // While another figure is still listed, a lost figure is only hidden and nothing is placed
        // under the camera.
        Host.Do("card hide 1003");
        Assert.False(b.activeSelf);
        Assert.Equal(0, Camera().childCount);
        // Losing the last listed figure empties the list and leaves one object named "1001(Clone)"
        // under the camera, at local scale 0.1 with scaling turned off.
        Host.Do("card hide 1001");
        Assert.False(a.activeSelf);
        Assert.Empty(Listed());
        var kept = Camera().GetChild(0);
        Assert.Equal("1001(Clone)", kept.name);
        Assert.Equal(0.1f, kept.localScale.x, 3);
        Assert.False(kept.GetComponent<TouchScaleByTwoFingers>().enabled);
        // Showing the card again is refused, and the kept object stays the only child of the
        // camera.
        Host.Do("card show 1001");
        Assert.Contains(Refused, Host.Screen());
        Assert.False(a.activeSelf);
        Assert.Equal(1, Camera().childCount);
    }

    [Fact]
    public void PhotoModeTakesPhotosSwitchesCameraAndGoesBackToTheLobby()
    {
        // Boot returns the app's data folder, where the photos are written.
        var data = Host.Boot("Show");
        var dir = CameraDevice.Instance.GetCameraDirection();
        Host.Do("press UI_ShowManager Btn_SelectPhotoModel");
        Assert.Contains("/Show/Canvas/photo_panel/takePhoto_Button", Host.Screen());
        Assert.DoesNotContain("PhotoModel_Button", Host.Screen());
        // Two shots 0.05 s apart give two PNG files and two image panels.
        Host.Do("press UI_ShowManager Btn_TakePhoto", "wait 0.05", "press UI_ShowManager Btn_TakePhoto");
        Assert.Equal(2, Directory.GetFiles(Path.Combine(data, "Photos"), "*.png").Length);
        Assert.Equal(2, Host.Screen().Split('\n').Count(l => l == "/Show/Canvas/img_Panel(Clone) [UI_ShowImgItem]"));
        Assert.Contains("/Show/Canvas/Panel/Back_Button", Host.Screen());
        // Each switch flips the camera direction, so two switches bring it back.
        Host.Do("press UI_ShowManager Btn_ChangeCamera");
        Assert.NotEqual(dir, CameraDevice.Instance.GetCameraDirection());
        Host.Do("press UI_ShowManager Btn_ChangeCamera");
        Assert.Equal(dir, CameraDevice.Instance.GetCameraDirection());
        // The first Back leaves photo mode and the second goes to the lobby.
        Host.Do("press UI_ShowManager Btn_Back");
        Assert.Contains("/Show/Canvas/Panel/PhotoModel_Button", Host.Screen());
        Host.Do("press UI_ShowManager Btn_Back");
        Assert.Contains("scene Lobby", Host.Screen());
    }

    [Fact]
    public void PhotoModeCopiesTheFigureUnderTheCameraIgnoresCardsAndBackClearsIt()
    {
        Host.Boot("Show");
        Host.Do("card show 1001");
        var figure = Placed("1001");
        // In photo mode, losing the card hides the figure and leaves its copy under the camera,
        // and showing another card places nothing.
        Host.Do("press UI_ShowManager Btn_SelectPhotoModel", "card hide 1001", "card show 1003");
        Assert.False(figure.activeSelf);
        Assert.Equal("1001(Clone)", Camera().GetChild(0).name);
        // Exactly one screen line carries the refusal.
        Assert.Equal(1, Host.Screen().Split('\n').Count(l => l.Contains(Refused)));
        // Leaving photo mode removes what was kept under the camera.
        Host.Do("press UI_ShowManager Btn_Back");
        Assert.Equal(0, Camera().childCount);
    }

    [Fact]
    public void SharingAPhotoWritesItAndHandsItToTheShareSdk()
    {
        var data = Host.Boot("Show");
        // Sharing writes for_share.jpg in the data folder with the same bytes as the single photo,
        // then logs the share with the file's size.
        Host.Do("press UI_ShowManager Btn_SelectPhotoModel", "press UI_ShowManager Btn_TakePhoto", "press UI_ShowImgItem Btn_ShareToWeiXin");
        var file = Path.Combine(data, "for_share.jpg");
        var photo = Directory.GetFiles(Path.Combine(data, "Photos")).Single();
        Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(file));
        Assert.Equal("share image to Weixin: " + file + " (" + new FileInfo(file).Length + " bytes), title=title", HandyShare.Log.Last());
        Host.Do("press UI_ShowImgItem Btn_ShareToWeiXinPY");
        Assert.StartsWith("share image to WeixinMoments: " + file, HandyShare.Log.Last());
        // Closing the item removes the image panel.
        Host.Do("press UI_ShowImgItem Btn_Close");
        Assert.DoesNotContain("img_Panel", Host.Screen());
    }

    [Fact]
    public void CloudResultsBecomeNewTargetsOncePerId()
    {
        Host.Boot("Show");
        // The second result with uid-1 is ignored, so two targets are made, not three.
        Host.Do("cloud Poster1 uid-1 first poster", "cloud Poster1 uid-1 first poster", "cloud Poster2 uid-2 second");
        // The object named ImageTarget is left out because it is not one of the targets made from
        // results.
        var made = Object.FindObjectsOfType<CloudTargetResult>().Where(c => c.name != "ImageTarget").ToArray();
        Assert.Equal(new[] { "Poster1", "Poster2" }, made.Select(c => c.GetComponent<ImageTargetBehaviour>().TrackableName).OrderBy(n => n));
        Assert.Equal("first poster", made.Single(c => c.name == "Poster1").searchResult.MetaData);
    }

    [Fact]
    public void ScanningOnAgainClearsTheCloudTargetsAndFindsThemAgain()
    {
        Host.Boot("Show");
        Host.Do("cloud Poster1 uid-1", "card show Poster1");
        var target = GameObject.Find("Poster1").GetComponent<ImageTargetBehaviour>();
        Assert.Equal(TrackableBehaviour.Status.TRACKED, target.CurrentStatus);
        // A cloud error and a wait of 1.1 s leave the found target no longer tracked.
        Host.Do("cloud UPDATE_ERROR_BAD_FRAME_QUALITY", "wait 1.1");
        Assert.Equal(TrackableBehaviour.Status.NOT_FOUND, target.CurrentStatus);
        // The same id is accepted again, and the earlier Poster1 object is still there, so there
        // are two.
        Host.Do("cloud Poster1 uid-1");
        Assert.Equal(2, Object.FindObjectsOfType<CloudTargetResult>().Count(c => c.name == "Poster1"));
    }

    [Theory]
    [InlineData("INIT_ERROR_NO_NETWORK_CONNECTION", false)]
    [InlineData("INIT_ERROR_SERVICE_NOT_AVAILABLE", true)]
    public void OnlyAnInitErrorWithoutNetworkReloadsTheScene(string error, bool kept)
    {
        Host.Boot("Show");
        Host.Do("cloud Poster1 uid-1", "cloud " + error, "wait 0.1");
        Assert.Contains("scene Show", Host.Screen());
        // Only the no-network error reloads the scene, which removes the Poster1 target; the other
        // error keeps it.
        Assert.Equal(kept, GameObject.Find("Poster1") != null);
    }
}
