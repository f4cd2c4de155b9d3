using System.Collections.Generic;
using System.Linq;
using Jalrinor;
using Jalrinor.Cs;
using Jalrinor.Excel;
using Jalrinor.Res;
using UnityEngine;

/// <summary>
/// The weapon screen's models, one per weapon side by side, and the camera that looks at the
/// current one.
/// </summary>
public class WeaponGoList : MonoBehaviour {
    public List<GameObject> gameObjects = new List<GameObject>();
    public int currentIndex;
    public Vector3 positionOffset;
    public Vector3 eulerOffset;
    public string currentPart = string.Empty;
    public GameObject goCamera;

    void Start() {
        Reset(GameContext.Instance.weapon);
    }

    public WeaponInfo GetCurrent() {
        return ShooterData.Instance.weapons[currentIndex];
    }

    /// <summary>
    /// Shows the whole weapon at index, the camera moving to its Camera_All.
    /// </summary>
    public void Show(int index) {
        currentIndex = index;
        currentPart = string.Empty;
        positionOffset = Vector3.zero;
        eulerOffset = Vector3.zero;
        SingletonScript<Handler>.Instance.Submit(new GotoTask(goCamera.transform, gameObjects[index].transform.Find("Weapon/Camera_All"), 0.5f));
        UpdateInfo();
    }

    /// <summary>
    /// Rebuilds the models and stays on the weapon given.
    /// </summary>
    public void Reset(WeaponInfo weapon) {
        foreach(GameObject model in gameObjects)
            Destroy(model);
        List<WeaponInfo> weapons = ShooterData.Instance.weapons;
        gameObjects = weapons.Select((info, i) => {
            GameObject model = ResManager.Instantiate<GameObject>("Weapons/" + info.ID);
            model.transform.parent = transform;
            model.transform.position = transform.position + Vector3.right * (10 * i);
            return model;
        }).ToList();
        Show(weapons.IndexOf(weapon));
    }

    public void UpdateInfo() {
        WeaponInfo weapon = GetCurrent();
        GameObjectPool.Instance.FindComponent<UILabel>("weapon_01_label01").text =
            weapon.ID + " " + string.Join(" ", weapon.levels.Select(part => part.Key + ":" + part.Value)) + " " + currentPart;
    }
}
