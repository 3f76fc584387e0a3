/*
 * Loads particle prefabs when a stage is entered and spawns short-lived effects for skills, items,
 * results and bubble pops. InitInstance must run first to set the static instance, and any later
 * copy destroys itself. Init then fills the prefab fields and finds the map and UI parent objects
 * that the spawn methods use. Grid-based methods turn a row and column into a BubbleManager grid
 * index and start a coroutine that waits the given delay, then spawns at that cell. Most spawned
 * objects are parented, placed and played, then destroyed after their particle duration or a fixed
 * time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticleManager : MonoBehaviour
{
    //-------------------------
    // Variable
    //-------------------------
    private static ParticleManager s_Instance = null;
    
    private GameObject objParticleMap;
    private GameObject objParticleUI;

    /// <summary>
    /// Arrays of four are indexed by the SkillColor enum cast to int, with one slot per colour
    /// filled in Init.
    /// </summary>
    private GameObject []objSkillReady = new GameObject[4];
    private GameObject []objSkillUse = new GameObject[4];

    private GameObject objRedExplosion;
    private GameObject objGreenLight;
    private GameObject objYellowExplosion;
    private GameObject objYellowLightning;
    private GameObject objBlueExplosion;
    private GameObject objBlueSlash;

    private GameObject []objClearParticle = new GameObject[4];

    //bubble pop
    private GameObject objBubblePop;
    private GameObject objBubbleWhalePop;

    //-------------------------
    // Function
    //-------------------------
    public static ParticleManager Instance
    {
        get { return s_Instance; }
    }

    public static bool IsInstance()
    {
        // Uses Unity's object-to-bool conversion, so a destroyed instance also counts as absent.
        return s_Instance ? true : false;
    }

    public void InitInstance()
    { 
        if (s_Instance == null)
        {
            s_Instance = this;
        }
        else
        {
            // A second manager destroys its whole GameObject, leaving the first as the instance.
            Destroy(gameObject);
        }
    }

    // 스테이지 입장할 때 호출 한다.
    public void Init()
    {
        //연출
        objSkillReady[(int)SkillManager.SkillColor.Red] = (GameObject)Resources.Load("particle/ef_skill_ready_red");
        objSkillReady[(int)SkillManager.SkillColor.Yellow] = (GameObject)Resources.Load("particle/ef_skill_ready_yellow");
        objSkillReady[(int)SkillManager.SkillColor.Green] = (GameObject)Resources.Load("particle/ef_skill_ready_green");
        objSkillReady[(int)SkillManager.SkillColor.Blue] = (GameObject)Resources.Load("particle/ef_skill_ready_blue");

        objSkillUse[(int)SkillManager.SkillColor.Red] = (GameObject)Resources.Load("particle/ef_skill_cannon_red");
        objSkillUse[(int)SkillManager.SkillColor.Yellow] = (GameObject)Resources.Load("particle/ef_skill_cannon_yellow");
        objSkillUse[(int)SkillManager.SkillColor.Green] = (GameObject)Resources.Load("particle/ef_skill_cannon_green");
        objSkillUse[(int)SkillManager.SkillColor.Blue] = (GameObject)Resources.Load("particle/ef_skill_cannon_blue");

        objClearParticle[(int)SkillManager.SkillColor.Red] = (GameObject)Resources.Load("particle/ef_clear_red");
        objClearParticle[(int)SkillManager.SkillColor.Yellow] = (GameObject)Resources.Load("particle/ef_clear_yellow");
        objClearParticle[(int)SkillManager.SkillColor.Green] = (GameObject)Resources.Load("particle/ef_clear_green");
        objClearParticle[(int)SkillManager.SkillColor.Blue] = (GameObject)Resources.Load("particle/ef_clear_blue");

        //버블 터질 때 뜨는 별 이펙트(벽돌)
        objParticleMap = GameObject.Find("-Particle_Map");
        objParticleUI = GameObject.Find("-Particle_UI");

        objRedExplosion = (GameObject)Resources.Load("particle/ef_skill_red_explosion");
        objGreenLight = (GameObject)Resources.Load("particle/ef_skill_green_light");
        objYellowExplosion = (GameObject)Resources.Load("particle/ef_skill_yellow_explosion");
        objYellowLightning = (GameObject)Resources.Load("particle/ef_skill_yellow_lightning");
        objBlueExplosion = (GameObject)Resources.Load("particle/ef_skill_blue_explosion");
        objBlueSlash = (GameObject)Resources.Load("particle/ef_skill_blue_slash");

        //버블 터질 때 뜨는 별 이펙트(버블)
        objBubblePop = (GameObject)Resources.Load("particle_new/eff_bubble/ef_bubble00");
        objBubbleWhalePop = (GameObject)Resources.Load("particle_new/eff_basic/ef_basic00");
    }

    public void ParticleSkillReady(SkillManager.SkillColor _SkillColor, Vector3 _vPosition)
    {
        ShowParticle(objSkillReady[(int)_SkillColor], objParticleMap.transform, _vPosition);
    }

    public void ParticleSkillUse(SkillManager.SkillColor _SkillColor)
    {
        // The use effect is placed 140 units above its UI parent's origin in local space, not in
        // world space.
        Vector3 vPosition = new Vector3(0, 140, 0);
        ShowParticleLocal(objSkillUse[(int)_SkillColor], objParticleUI.transform, vPosition);
    }


    //-------------------------
    // red
    //-------------------------
    //폭탄 스킬(배경 깜빡)
    public void ParticleSkillRedExplosionStart(int _nRow, int _nCol, float _fDelay = 0)
    {
        // Row-major index: with nMaxCol of 11, row 2 and column 3 give 2 * 11 + 3 = 25.
        int nIdx = _nRow * BubbleManager.nMaxCol + _nCol;
        StartCoroutine(ParticleSkillRedExplosion(BubbleManager.listBoxGrid[nIdx].transform.position, _fDelay));
    }

    IEnumerator ParticleSkillRedExplosion(Vector3 _vPosition, float _fDelay = 0)
    {
        // The cell position was copied as a Vector3 value when the coroutine started, so the
        // effect appears there even if the cell object moves during the delay.
        yield return new WaitForSeconds(_fDelay);
        ShowParticle(objRedExplosion, objParticleMap.transform, _vPosition);
    }


    //-------------------------
    // green
    //-------------------------
    public void ParticleSkillGreenLight()
    {
        // The effect is only parented under the map root; no position is set and no destroy is
        // scheduled here.
        GameObject objParticle = Instantiate(objGreenLight);
        objParticle.transform.SetParent(objParticleMap.transform);
    }

    //-------------------------
    // yellow
    //-------------------------
    //V자
    public void ParticleSkillYellowLightningStart(int _nRow, int _nCol, float _fDelay = 0)
    {
        int nIdx = _nRow * BubbleManager.nMaxCol + _nCol;
        StartCoroutine(ParticleSkillYellowLightning(BubbleManager.listBoxGrid[nIdx].transform.position, _fDelay));
    }

    IEnumerator ParticleSkillYellowLightning(Vector3 _vPosition, float _fDelay = 0)
    {
        yield return new WaitForSeconds(_fDelay);
        ShowParticle(objYellowLightning, objParticleMap.transform, _vPosition);
    }

    //다이아
    public void ParticleSkillYellowExplosionStart(int _nRow, int _nCol, float _fDelay = 0)
    {
        int nIdx = _nRow * BubbleManager.nMaxCol + _nCol;
        StartCoroutine(ParticleSkillYellowExplosion(BubbleManager.listBoxGrid[nIdx].transform.position, _fDelay));
    }

    IEnumerator ParticleSkillYellowExplosion(Vector3 _vPosition, float _fDelay = 0)
    {
        yield return new WaitForSeconds(_fDelay);
    }

    //-------------------------
    // blue
    //-------------------------
    //폭탄 (물결)
    public void ParticleSkillBlueSlashStart(int _nRow, int _nCol, float _fDelay = 0)
    {
        int nIdx = _nRow * BubbleManager.nMaxCol + _nCol;
        StartCoroutine(ParticleSkillBlueSlash(BubbleManager.listBoxGrid[nIdx].transform.position, _fDelay));
    }

    IEnumerator ParticleSkillBlueSlash(Vector3 _vPosition, float _fDelay = 0)
    {
        yield return new WaitForSeconds(_fDelay);
        // The height is overridden to 5, while x and z stay from the cell position.
        _vPosition.y = 5.0f;
        ShowParticle(objBlueSlash, objParticleMap.transform, _vPosition);
    }

    //폭탄 (체인라이트닝)
    public void ParticleSkillBlueExplosionStart(int _nRow, int _nCol, float _fDelay = 0)
    {
        int nIdx = _nRow * BubbleManager.nMaxCol + _nCol;
        StartCoroutine(ParticleSkillBlueExplosion(BubbleManager.listBoxGrid[nIdx].transform.position, _fDelay));
    }

    IEnumerator ParticleSkillBlueExplosion(Vector3 _vPosition, float _fDelay = 0)
    {
        yield return new WaitForSeconds(_fDelay);
        ShowParticle(objBlueExplosion, objParticleMap.transform, _vPosition);
    }


    /// <summary>
    /// Shared spawner. It needs a prefab with a ParticleSystem on its root, because a null from
    /// GetComponent would throw at Play. The object is destroyed after main.duration, which is the
    /// system's emission length.
    /// </summary>
    void ShowParticle(GameObject _objParticle, Transform _Parent, Vector3 _vPosition)
    {
        GameObject objParticle = Instantiate(_objParticle);
        objParticle.transform.SetParent(_Parent);
        objParticle.transform.position = _vPosition;
        ParticleSystem particle = objParticle.GetComponent<ParticleSystem>();
        particle.Play();
        Destroy(objParticle, particle.main.duration);
    }

    /// <summary>
    /// Same steps as ShowParticle, but it sets localPosition, so the position is relative to the
    /// parent's transform.
    /// </summary>
    void ShowParticleLocal(GameObject _objParticle, Transform _Parent, Vector3 _vLocalPosition)
    {
        GameObject objParticle = Instantiate(_objParticle);
        objParticle.transform.SetParent(_Parent);
        objParticle.transform.localPosition = _vLocalPosition;
        ParticleSystem particle = objParticle.GetComponent<ParticleSystem>();
        particle.Play();
        Destroy(objParticle, particle.main.duration);
    }

    //-------------------------
    // Item
    //-------------------------
    public void ParticleUseItem(SkillManager.SkillColor _SkillColor, Vector3 _vPosition)
    {
        ShowParticle(objSkillReady[(int)_SkillColor], objParticleMap.transform, _vPosition);
    }

    public void ClearShootParticle(Vector3 _vPosition)
    {
        // Uses the blue explosion prefab with the same play-and-destroy steps as ShowParticle.
        GameObject objParticle = Instantiate(objBlueExplosion);
        objParticle.transform.SetParent(objParticleMap.transform);
        objParticle.transform.position = _vPosition;
        ParticleSystem particle = objParticle.GetComponent<ParticleSystem>();
        particle.Play();
        Destroy(objParticle, particle.main.duration);
    }

    public void ParticleUseResult(int _nColor, Vector3 _vPosition)
    {
        // _nColor is used directly as an array index, so it must be 0 to 3, matching the
        // SkillColor slots filled in Init.
        ShowParticleUseResult(objClearParticle[_nColor], objParticleUI.transform, _vPosition);
    }

    void ShowParticleUseResult(GameObject _objParticle, Transform _Parent, Vector3 _vPosition)
    {
        GameObject objParticle = Instantiate(_objParticle);
        objParticle.transform.SetParent(_Parent);
        // A world position is set here even though the parent is the UI root, unlike
        // ShowParticleLocal.
        objParticle.transform.position = _vPosition;

        ParticleSystem particle = objParticle.GetComponent<ParticleSystem>();
        particle.Play();
        Destroy(objParticle, particle.main.duration);
    }

    //-------------------------
    // bubble pop
    //-------------------------
    public void ParticleBubblePop(Vector3 _vPosition)
    {
        // Instantiating with a parent places the clone under the map root before its world
        // position is set.
        GameObject objClone = Instantiate(objBubblePop, objParticleMap.transform);
        objClone.transform.position = _vPosition;
        Destroy(objClone, 0.9f); //애니메이션이라 끝나는 시간?

        //스킬 : 큰 거품
        //38. 거품버블
        if (SkillManager.Instance.GetSkillCode() == 11111)
        {
            // The extra pop is spawned only while the active skill code equals 11111. It uses the
            // same position and is removed after 0.6 seconds rather than after a particle
            // duration.
            GameObject objBubblePopClone = Instantiate(objBubbleWhalePop, objParticleMap.transform);
            objBubblePopClone.transform.position = _vPosition;
            Destroy(objBubblePopClone, 0.6f); //애니메이션이라 끝나는 시간?
        }
    }

}
