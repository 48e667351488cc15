/*
 * Swaps a vehicle's visual skin parts per upgrade level (damage, speed, armor, fuel), toggles
 * weapon models and switches materials between holographic, normal and game shaders. The
 * Set*Upgrade methods activate the objects for a level and store it in dmg/speed/armor/fuel. The
 * SetGolographic* methods then read that stored level to re-shade the same parts.
 * SetAllCarHolographic and SetToGameShader fill allMeshes, and the RotateCar/SetAnimatedCar
 * coroutines later walk that array. Shader, color and timing values all come from the lazily
 * loaded SCRSkinnerSettings, and every upgrade animation finishes by raising OnUpgradeComplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lorvizo.Audio;


[ExecuteInEditMode]
public class CONSkinnerController : MonoBehaviour
{
    public enum eTypeTestShaders
    {
        Garage, Game
    }

    /// <summary>
    /// One upgrade level: changeSkin objects are shown only while this exact level is selected,
    /// while addSkin objects stay shown for this level and every higher one.
    /// </summary>
    [System.Serializable]
    public struct SkinItem
    {
        public GameObject[] changeSkin;
        public GameObject[] addSkin;
    }

    /// <summary>
    /// mainGo is the weapon shown by SetWeapon; skinGo is an optional extra part toggled through
    /// ShowShooter.
    /// </summary>
    [System.Serializable]
    public struct WeaponObject
    {
        public GameObject mainGo;
        public GameObject skinGo;
    }


    /// <summary>
    /// Current level per stat, written back by the matching Set*Upgrade after clamping and read by
    /// the SetGolographic* methods to pick the level's parts.
    /// </summary>
    [Header("Stats(Editor only)")]
    [Range(0, 4)] public int dmg;
    [Range(0, 4)] public int speed;
    [Range(0, 4)] public int fuel;
    [Range(0, 4)] public int armor;

    [Header("Skinners")]
    [SerializeField] SkinItem[] _damageUp;
    [SerializeField] SkinItem[] _speedUp;
    [SerializeField] SkinItem[] _healthUp;
    [SerializeField] SkinItem[] _fuelUp;
    [SerializeField] GameObject _wheelsParent;
    [SerializeField] CONVehicleController _vehicle;
    [SerializeField] ParticleSystem[] destroyParticleSystems;
    /// <summary>
    /// Index of the active entry in _weapons; -1 means no weapon is shown.
    /// </summary>
    [SerializeField] int weapon = -1;
    [SerializeField] WeaponObject[] _weapons;
    [SerializeField] MergeMeshes[] mergeMeshes;
    public Action OnUpgradeComplete;

    /// <summary>
    /// Both are reset by the shader-switching methods; hologramMeshes collects the renderers that
    /// HologramList marks as holographic.
    /// </summary>
    bool allMeshesSetHologram = false;
    List<MeshRenderer> hologramMeshes = new List<MeshRenderer>();
    /// <summary>
    /// Filled by SetAllCarHolographic or SetToGameShader; RotateCar and SetAnimatedCar rely on it
    /// being filled first.
    /// </summary>
    MeshRenderer[] allMeshes;

    SCRSkinnerSettings _skinSettingsPrivate;                    // Use in editor  
    /// <summary>
    /// Loads ConfigLoader.SkinnerConfig on first access and caches it, so later reads reuse the
    /// same settings object.
    /// </summary>
    SCRSkinnerSettings _skinSettings                            // singletone for optimize load
    {
        get
        {
            if (_skinSettingsPrivate == null)
            {
                _skinSettingsPrivate = ConfigLoader.SkinnerConfig;                
            }
            return _skinSettingsPrivate;
        }
    }

    public eTypeTestShaders testShaderType;
    eTypeTestShaders prevShader;
    
  
    public bool Animating { get; private set; }



    private void Awake()
    {
    }

    private void Start()
    {
        
    }

    /// <summary>
    /// Renderers tagged NoGameShader keep their material. Turning the hologram off restores the
    /// normal shader and white color, but the 0.7 glossiness set when turning it on is not reverted
    /// here.
    /// </summary>
    public void SetAllCarHolographic(bool set)
    {
        allMeshes = GetComponentsInChildren<MeshRenderer>();
        allMeshesSetHologram = set;
        hologramMeshes.Clear();
        for (int i = 0; i < allMeshes.Length; i++)
        {
            if (allMeshes[i].tag == "NoGameShader") continue;

            

            allMeshes[i].material.shader = set ? _skinSettings.golographicShader : _skinSettings.normalShader;
            allMeshes[i].material.color = set ? _skinSettings.hologramColor : Color.white;
            allMeshes[i].material.SetColor("_ShadowColor", _skinSettings.colorShadow);
            if (set)
            {
                allMeshes[i].material.SetFloat("_Glossiness", 0.7f);
            }

        }
    }

    /// <summary>
    /// Each non-excluded renderer gets the game shader and white color; the mesh merge runs only
    /// after all materials have been switched.
    /// </summary>
    public void SetToGameShader()
    {
        allMeshes = GetComponentsInChildren<MeshRenderer>();
        allMeshesSetHologram = false;
        hologramMeshes.Clear();
        for (int i = 0; i < allMeshes.Length; i++)
        {
            if (allMeshes[i].tag == "NoGameShader") continue;

            // Reassigning the shader can change the material's render queue, so the current value
            // is read first and restored afterwards.
            int renderQueue = allMeshes[i].material.renderQueue;

            allMeshes[i].material.shader = _skinSettings.gameShader;
            allMeshes[i].material.renderQueue = renderQueue;
            allMeshes[i].material.color = Color.white;
        }
        Merge();
    }

    /// <summary>
    /// Makes the whole car holographic, which also fills allMeshes, then starts the rotation
    /// coroutine that turns it back to normal.
    /// </summary>
    public void SetAllCarNormalWithAnimation(Action complete)
    {
        SetAllCarHolographic(true);
        StartCoroutine(RotateCar(complete));
    }

    /// <summary>
    /// Makes the rigidbody kinematic and raises the car 0.4 units over 0.5 s. It then spins the car
    /// 360° around Y while SetAnimatedCar restores meshes one by one, restores physics, and calls
    /// complete 0.3 s later.
    /// </summary>
    IEnumerator RotateCar(Action complete)
    {
        Animating = true;
        Rigidbody rigid = GetComponent<Rigidbody>();
        rigid.isKinematic = true;
        // Spin length covers the sequential per-mesh restore plus 10%: for example, 20 meshes with
        // timeToNormal 0.3 and settingDelay 0.1 give 20 × 0.4 × 1.1 = 8.8 s.
        float maxTime = allMeshes.Length * (_skinSettings.timeToNormal + _skinSettings.settingDelay) * 1.1f;
        float time = 0;
        float maxUp = 0.5f;
        Vector3 pos = transform.position;
        while (time < maxUp)
        {
            time += Time.deltaTime;
            transform.position = Vector3.Lerp(pos, pos + Vector3.up * 0.4f, time / maxUp);
            yield return new WaitForEndOfFrame();
        }
        StartCoroutine(SetAnimatedCar());
        time = 0;
        Vector3 startEuler = transform.eulerAngles;
        while (time < maxTime)
        {
            time += Time.deltaTime;
            // The animBehaviour curve remaps linear progress, so the easing of the spin is
            // controlled from the settings asset.
            float t = _skinSettings.animBehaviour.Evaluate(time / maxTime);
            transform.eulerAngles = Vector3.Lerp(startEuler, startEuler + Vector3.up * 360, t);
            yield return new WaitForEndOfFrame();
        }
        rigid.isKinematic = false;
        Animating = false;
        yield return new WaitForSeconds(0.3f);
        complete();
    }

    /// <summary>
    /// Restores meshes one at a time. Each mesh fades from the hologram color to white while
    /// growing from startScale × its scale back to its scale over timeToNormal, followed by a
    /// settingDelay pause before the next mesh.
    /// </summary>
    IEnumerator SetAnimatedCar()
    {

        allMeshesSetHologram = false;
        hologramMeshes.Clear();
        foreach (var mesh in allMeshes)
        {
            if (mesh.tag == "NoGameShader") continue;

            mesh.material.shader = _skinSettings.normalShader;
            mesh.material.color = Color.white;
            var curScale = mesh.transform.localScale;
            mesh.transform.localScale *= _skinSettings.startScale;
            float time = 0;
            while (time < _skinSettings.timeToNormal)
            {
                time += Time.deltaTime;
                mesh.material.color = Color.Lerp(_skinSettings.hologramColor, Color.white, time / _skinSettings.timeToNormal);
                mesh.transform.localScale = Vector3.Lerp(curScale * _skinSettings.startScale, curScale, time / _skinSettings.timeToNormal);
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSeconds(_skinSettings.settingDelay);
        }
    }

    /// <summary>
    /// Recognised keys are Armor, Fuel, Damage and Speed, and any other key does nothing. Armor
    /// maps to the _healthUp levels, and each case applies the level before animating that level's
    /// parts.
    /// </summary>
    public void AnimateUpgrade(string key, int index)
    {
        switch (key)
        {
            case "Armor":
                SetArmorUpgrade(index);
                StartCoroutine(AnimationUp(_healthUp[index].changeSkin, _healthUp[index].addSkin));
                break;
            case "Fuel":
                SetFuelUpgrade(index);
                StartCoroutine(AnimationUp(_fuelUp[index].changeSkin, _fuelUp[index].addSkin));
                break;
            case "Damage":
                SetDamageUpgrade(index);
                StartCoroutine(AnimationUp(_damageUp[index].changeSkin, _damageUp[index].addSkin));
                break;
            case "Speed":
                SetSpeedUpgrade(index);
                StartCoroutine(AnimationUp(_speedUp[index].changeSkin, _speedUp[index].addSkin));
                break;
        }
    }

    public void SetDestroySkinner(bool enable)
    {
        foreach (var particle in destroyParticleSystems)
        {
            particle.gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Gathers every renderer under the level's change and add objects and records their scales. It
    /// fades and grows them together over timeToNormal, waits another 0.5 s, and then raises
    /// OnUpgradeComplete.
    /// </summary>
    IEnumerator AnimationUp(GameObject[] change, GameObject[] add)
    {
        List<MeshRenderer> meshes = new List<MeshRenderer>();
        for (int i = 0; i < change.Length; i++)
        {
            meshes.AddRange(change[i].GetComponentsInChildren<MeshRenderer>());
        }
        for (int i = 0; i < add.Length; i++)
        {
            meshes.AddRange(add[i].GetComponentsInChildren<MeshRenderer>());
        }
        Vector3[] scales = new Vector3[meshes.Count];
        for (int i = 0; i < scales.Length; i++)
        {
            scales[i] = meshes[i].transform.localScale;
        }

        float time = 0;
        float maxTime = _skinSettings.timeToNormal;
        while (time < maxTime)
        {
            time += Time.deltaTime;
            for (int j = 0; j < meshes.Count; j++)
            {
                MeshRenderer mesh = meshes[j];
                mesh.material.color = Color.Lerp(_skinSettings.hologramColor, Color.white, time / _skinSettings.timeToNormal);
                mesh.transform.localScale = Vector3.Lerp(scales[j] * _skinSettings.startScale, scales[j], time / _skinSettings.timeToNormal);
            }
            yield return new WaitForEndOfFrame();
        }

        time = 0;
        maxTime = 0.5f;

        // This wait uses unscaled time, so it still ends when the game's time scale is slowed.
        while (time < maxTime)
        {
            time += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }

        if (OnUpgradeComplete != null)
            OnUpgradeComplete();

    }

    /// <summary>
    /// With no weapons configured this returns without changing anything. Otherwise the index is
    /// clamped to -1..Length-1, so for 3 weapons a request of 5 selects weapon 2 and -1 hides them
    /// all.
    /// </summary>
    public void SetWeapon(int skin)
    {
        if (_weapons.Length == 0)
        {       
            return;
        }

        weapon = Mathf.Clamp(skin, -1, _weapons.Length - 1);
        for (int i = 0; i < _weapons.Length; i++)
        {
            _weapons[i].mainGo.SetActive(i == weapon);
        }
    }

    /// <summary>
    /// Only runs in play mode. It re-shades the parts of the currently stored damage level and adds
    /// them to or removes them from hologramMeshes; the Armor, Speed and Fuel versions below do the
    /// same for their own level.
    /// </summary>
    public void SetGolographicDamage(bool set)
    {
        if (!Application.isPlaying) return;
        if (_damageUp.Length == 0)
        {
            return;
        }
        MeshRenderer[] meshes = GetAllRenderers(_damageUp[dmg], dmg);
        for (int i = 0; i < meshes.Length; i++)
        {
            meshes[i].material.shader = set ? _skinSettings.golographicShader : _skinSettings.normalShader;
            meshes[i].material.color = set ? _skinSettings.hologramColor : Color.white;
            meshes[i].material.SetColor("_ShadowColor", _skinSettings.colorShadow);
            HologramList(set, meshes[i]);
        }
    }

    public void SetGolographicArmor(bool set)
    {
        if (!Application.isPlaying) return;
        if (_healthUp.Length == 0)
        {
            return;
        }
        MeshRenderer[] meshes = GetAllRenderers(_healthUp[armor], armor);
        for (int i = 0; i < meshes.Length; i++)
        {
            meshes[i].material.shader = set ? _skinSettings.golographicShader : _skinSettings.normalShader;
            meshes[i].material.color = set ? _skinSettings.hologramColor : Color.white;
            meshes[i].material.SetColor("_ShadowColor", _skinSettings.colorShadow);
            HologramList(set, meshes[i]);
        }
    }

    public void SetGolographicSpeed(bool set)
    {
        if (_speedUp.Length == 0 || !Application.isPlaying) return;

        MeshRenderer[] meshes = GetAllRenderers(_speedUp[speed], speed);
        for (int i = 0; i < meshes.Length; i++)
        {
            meshes[i].material.shader = set ? _skinSettings.golographicShader : _skinSettings.normalShader;
            meshes[i].material.color = set ? _skinSettings.hologramColor : Color.white;
            meshes[i].material.SetColor("_ShadowColor", _skinSettings.colorShadow);
            HologramList(set, meshes[i]);
        }
    }

    public void SetGolographicFuel(bool set)
    {
        if (!Application.isPlaying) return;
        if (_fuelUp.Length == 0)
        {
            return;
        }
        MeshRenderer[] meshes = GetAllRenderers(_fuelUp[fuel], fuel);
        for (int i = 0; i < meshes.Length; i++)
        {
            meshes[i].material.shader = set ? _skinSettings.golographicShader : _skinSettings.normalShader;
            meshes[i].material.color = set ? _skinSettings.hologramColor : Color.white;
            meshes[i].material.SetColor("_ShadowColor", _skinSettings.colorShadow);
            HologramList(set, meshes[i]);
        }
    }

    /// <summary>
    /// Returns null when no weapon is selected.
    /// </summary>
    public GameObject ActiveWeapon
    {
        get { return weapon == -1 ? null : _weapons[weapon].mainGo; }
    }

    public bool ShowShooter
    {
        set
        {
            // Skips the change when no weapon is selected, the index is out of range or the weapon
            // has no skinGo.
            if (weapon != -1 && weapon < _weapons.Length && _weapons[weapon].skinGo != null)
            {
               
                _weapons[weapon].skinGo.SetActive(value);
            }
        }
    }

    void HologramList(bool set, MeshRenderer mesh)
    {
        if (set)
            hologramMeshes.Add(mesh);
        else
            hologramMeshes.Remove(mesh);
    }

    /// <summary>
    /// Applies all four levels with default arguments, so each group of parts is also set back to
    /// the normal shader.
    /// </summary>
    public void SetAllUpgrades(int dmg, int speed, int armor, int fuel)
    {
        SetDamageUpgrade(dmg);
        SetSpeedUpgrade(speed);
        SetArmorUpgrade(armor);
        SetFuelUpgrade(fuel);
    }
    /// <summary>
    /// Clamps to 0..Length-1 and stores the result in dmg. For example, with change = 2, only level
    /// 2's changeSkin is active while the addSkin of levels 0–2 are active. When canChange is true,
    /// the hologram flag is applied to those parts, so a default call resets them to normal.
    /// </summary>
    public void SetDamageUpgrade(int change, bool hologram = false, bool canChange = true)
    {
        if (_damageUp.Length == 0)
        {
            return;
        }
        change = Mathf.Clamp(change, 0, _damageUp.Length - 1);
        dmg = change;

        for (int i = 0; i < _damageUp.Length; i++)
        {
            SetChangeSkin(_damageUp[i].changeSkin, i == change);
            SetChangeSkin(_damageUp[i].addSkin, i <= change);
        }
        if (canChange)
            SetGolographicDamage(hologram);
    }

    /// <summary>
    /// Deactivates the parent of each damage level's first changeSkin object.
    /// </summary>
    public void DisableRocket()
    {
        for (int i = 0; i < _damageUp.Length; i++)
        {
            _damageUp[i].changeSkin[0].transform.parent.gameObject.SetActive(false);
        }
    }
    public void SetArmorUpgrade(int change, bool hologram = false, bool canChange = true)
    {
        if (_healthUp.Length == 0)
        {
            return;
        }
        change = Mathf.Clamp(change, 0, _healthUp.Length - 1);
        armor = change;
        for (int i = 0; i < _healthUp.Length; i++)
        {
            SetChangeSkin(_healthUp[i].changeSkin, i == change);
            SetChangeSkin(_healthUp[i].addSkin, i <= change);
        }
        if (canChange)
            SetGolographicArmor(hologram);
    }

    public void SetSpeedUpgrade(int change, bool hologram = false, bool canChange = true)
    {
        if (_speedUp.Length == 0)
        {
            return;
        }
        change = Mathf.Clamp(change, 0, _speedUp.Length - 1);
        speed = change;
        for (int i = 0; i < _speedUp.Length; i++)
        {

            SetChangeSkin(_speedUp[i].changeSkin, i == change);
            SetChangeSkin(_speedUp[i].addSkin, i <= change);
        }
        // Wheel visuals can differ per speed level, so the vehicle's wheel list is rebuilt only
        // after skins are toggled. GetComponentsInChildren skips inactive objects by default, so
        // only the wheels now shown are found, and each renderer's parent becomes the wheel entry.
        var wheels = _wheelsParent.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < wheels.Length; i++)
        {
            _vehicle.graphWheels[i] = wheels[i].gameObject.transform.parent.gameObject;
        }
        if (canChange)
            SetGolographicSpeed(hologram);
    }

    public void SetFuelUpgrade(int change, bool hologram = false, bool canChange = true)
    {
        if (_fuelUp.Length == 0)
        {
            return;
        }
        change = Mathf.Clamp(change, 0, _fuelUp.Length - 1);
        fuel = change;
        for (int i = 0; i < _fuelUp.Length; i++)
        {
            SetChangeSkin(_fuelUp[i].changeSkin, i == change);
            SetChangeSkin(_fuelUp[i].addSkin, i <= change);
        }
        if (canChange)
            SetGolographicFuel(hologram);
    }

    /// <summary>
    /// Null entries in the array are skipped.
    /// </summary>
    void SetChangeSkin(GameObject[] objs, bool active)
    {
        for (int i = 0; i < objs.Length; i++)
        {
            if (objs[i] != null)
                objs[i].SetActive(active);
        }
    }

    /// <summary>
    /// Called at the end of SetToGameShader, after every material has its game shader.
    /// </summary>
    void Merge()
    {
        foreach (var item in mergeMeshes)
        {
            item.Merge();
        }
    }

    /// <summary>
    /// Collects renderers from addSkin first and then changeSkin, skipping null entries.
    /// </summary>
    MeshRenderer[] GetAllRenderers(SkinItem skin, int up)
    {
        List<MeshRenderer> result = new List<MeshRenderer>();

        for (int i = 0; i < skin.addSkin.Length; i++)
        {
            if (skin.addSkin[i] == null)
                continue;

            result.AddRange(skin.addSkin[i].GetComponentsInChildren<MeshRenderer>());
        }

        for (int i = 0; i < skin.changeSkin.Length; i++)
        {
            if (skin.changeSkin[i] == null)
                continue;

            result.AddRange(skin.changeSkin[i].GetComponentsInChildren<MeshRenderer>());
        }

        return result.ToArray();
    }
}
