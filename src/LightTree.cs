/*
 * Animates the light meshes under this object through a series of fading patterns by changing the
 * alpha and colour of their vertex colours. Start treats each child as a chain and each grandchild
 * as a light, randomises the light's rotation and scale, and stores its MeshFilter with a
 * per-light state. Every frame, Update calls Change, which starts whichever mode flag is set: it
 * fades all lights out (HideAll) and schedules that mode's Init method. The mode's step method
 * then fades lights every 0.05 seconds and, once idle, schedules a Change method that picks the
 * next targets and counts down countCycles. When countCycles reaches zero, the Check methods move
 * to the next mode in the ring Simple, ThroughOne, Cascade, RandomSimple, RandomChain,
 * RandomColor, then back to Simple.
 */
using UnityEngine;
using System.Collections.Generic;
public class LightTree : MonoBehaviour {
    /// <summary>
    /// Factors applied to each light's own local x scale in CreateLight. The light's new x and z
    /// scale is a random value between the two products, so with the defaults and an x scale of 0.5
    /// it lands between 0.5 and 1.
    /// </summary>
    public float scaleMin = 1;
    public float scaleMax = 2;
    #region
    /// <summary>
    /// Current mode of the whole tree. Pause marks that the flagged mode must be restarted on the
    /// next Change, and HideAll is the fade-out phase between modes while an Init method is
    /// pending.
    /// </summary>
    enum Status {
        Simple,
        ThroughOne,
        Cascade,
        RandomSimple,
        RandomChain,
        RandomColor,
        Pause,
        HideAll
    }
    /// <summary>
    /// Used both for each light in Chain.status and for the global lightStatus. Show and Hide mean
    /// a fade is in progress, IdleShow and IdleHide mean a fade has finished, and Idle on
    /// lightStatus means the step is done and a Change method is awaited.
    /// </summary>
    enum LightStatus {
        Show,
        Hide,
        IdleShow,
        IdleHide,
        Idle
    }
    /// <summary>
    /// Mode that Update dispatches on; Change, the Init methods and the Check methods set it.
    /// </summary>
    private Status status;
    /// <summary>
    /// Global step state shared by all lights. Update calls a mode's step method only while this is
    /// Show or Hide (for ThroughOne, while it is not Idle), so an idle value stops per-frame fading
    /// until a scheduled Change method resets it.
    /// </summary>
    private LightStatus lightStatus;
    /// <summary>
    /// Alpha step per 0.05 s tick, computed in Change as 0.1 divided by the mode's fade time, plus
    /// 0.01. A fade time of 0.2 gives 0.51, so a full fade takes two ticks.
    /// </summary>
    private float fade;
    /// <summary>
    /// Working mesh for ColorChange and the VertexAlpha helpers. Each caller loads a light's mesh
    /// here, calls them, then assigns the mesh back to the MeshFilter.
    /// </summary>
    private Mesh mesh;
    /// <summary>
    /// Index into the current mode's colour array. Each Init resets it to 0, and the Change methods
    /// wrap it back to 0 after the last entry.
    /// </summary>
    private int indColor;
    /// <summary>
    /// No fade tick runs before this time. Each tick sets it 0.05 s ahead, which limits fading to
    /// about twenty steps per second whatever the frame rate.
    /// </summary>
    private float lastTime;
    /// <summary>
    /// Cycles left in the current mode. Change loads it from the mode's timeLength field and each
    /// completed cycle decrements it; at zero or below, Change advances to the next mode.
    /// </summary>
    private int countCycles;
    #endregion
    /// <summary>
    /// One child of this object: its light MeshFilters in animation order, and states read at the
    /// same index j.
    /// </summary>
    class Chain {
        public List<MeshFilter> light = new List<MeshFilter>();
        public List<LightTree.LightStatus> status = new List<LightTree.LightStatus>();
    }
    /// <summary>
    /// One entry per child transform, in child order, filled once in Start.
    /// </summary>
    List<Chain> chain = new List<Chain>();
    #region Simple
    /// <summary>
    /// The six mode flags choose which mode Change starts; each Check method sets the next flag and
    /// clears the others.
    /// </summary>
    public bool simple = true;
    public Color[] colorSimple;
    /// <summary>
    /// Seconds used for the fade step and for the delay before InitSimple. timeChangeSimple is how
    /// long the lights rest fully shown or hidden before ChangeSimple flips them.
    /// </summary>
    public float timeFadeSimple = 0.2f;
    public float timeChangeSimple = 0.8f;
    /// <summary>
    /// Number of show-and-hide cycles before moving on; the Check methods pass over a mode whose
    /// length is 0.
    /// </summary>
    public int timeLengthSimple = 4;
    #endregion
    #region ThroughOne
    /// <summary>
    /// Alternating mode: the two lights of each pair swap between shown and hidden every cycle,
    /// while the colour steps through colorThroughOne.
    /// </summary>
    public bool throughOne;
    public Color[] colorThroughOne;
    public int timeLengthThroughOne = 4;
    public float timeFadeThroughOne = 0.3f;
    public float timeChangeThroughOne = 1.5f;
    #endregion
    #region Casade
    /// <summary>
    /// Cascade uses one colour, colorCascade, and cascadeSpeed in place of separate fade and change
    /// times.
    /// </summary>
    public bool cascade;
    public int timeLengthCascade = 6;
    public Color colorCascade;
    /// <summary>
    /// Delay before InitCascade and the basis of the cascade fade step. A value of 0.5 gives
    /// 0.1/0.5 + 0.01 = 0.21 per tick, so each light fades in about five ticks.
    /// </summary>
    public float cascadeSpeed = 0.5f;
    #endregion
    #region RandomSimple
    public bool randomSimple;
    public float timeFadeRandom = 0.2f;
    public float timeChangeRandom = 0.8f;
    public int timeLengthRandom = 4;
    /// <summary>
    /// Fraction that Start multiplies by 100 and compares with a roll of 0 to 99. A light lights
    /// when the roll is at least the result, so 0.8 becomes 80 and gives a 20 percent chance per
    /// roll.
    /// </summary>
    public float randomSeed01 = 0.8f;
    public Color[] colorRandom;
    #endregion
    #region RandomChain
    public bool randomChain;
    public float timeFadeRandomChain = 0.2f;
    public float timeChangeRandomChain = 0.8f;
    public int timeLengthRandomChain = 4;
    /// <summary>
    /// Scaled by 100 in Start like randomSeed01, but a chain lights only when the roll is strictly
    /// greater, so 0.8 gives 19 winning rolls (81 to 99) out of 100.
    /// </summary>
    public float randomChainSeed01 = 0.8f;
    public Color[] colorRandomChain;
    #endregion
    #region RandomColor
    public bool randomColor;
    public float timeFadeRndColor = 0.2f;
    public float timeChangeRndColor = 0.8f;
    public int timeLengthRndColor = 4;
    /// <summary>
    /// Scaled and compared the same way as randomSeed01: a roll at or above it lights a light.
    /// </summary>
    public float randomColorSeed01 = 0.8f;
    /// <summary>
    /// Palette for RandomColor. InitRandomColor gives each light a random entry, and each light
    /// that finishes hiding takes the next entry in order.
    /// </summary>
    public Color[] colorRndColor;
    #endregion
    void Start() {
        #region Exceptions
        // Any failed check sets Pause, which also skips building the chains below. The chain list
        // then stays empty, so every later loop over it does nothing.
        if(colorSimple.Length == 0){
            Debug.Log("Error 'colorSimple' the script LightTree!");
            status = Status.Pause;
        }
        if(colorThroughOne.Length == 0){
            Debug.Log("Error 'colorThroughOne' the script LightTree!");
            status = Status.Pause;
        }
        if(timeFadeSimple == 0 || timeFadeThroughOne == 0 || timeFadeRandom == 0 || timeFadeRandomChain == 0){
            Debug.Log("Error 'timeFade' the script LightTree!");
            status = Status.Pause;
        }
        if(timeChangeSimple == 0 || timeChangeThroughOne == 0 || timeChangeRandom == 0 || timeChangeRandomChain == 0){
            Debug.Log("Error 'timeChangeColor' the script LightTree!");
            status = Status.Pause;
        }
        if(colorRandom.Length == 0){
            Debug.Log("Error 'colorRandom' the script LightTree!");
            status = Status.Pause;
        }
        if(colorRandomChain.Length == 0){
            Debug.Log("Error 'colorRandomChain' the script LightTree!");
            status = Status.Pause;
        }
        if(colorRndColor.Length == 0){
            Debug.Log("Error 'colorRandomColor' the script LightTree!");
            status = Status.Pause;
        }
        #endregion
        if(status != Status.Pause){
            int countChain = transform.GetChildCount();
            Transform temp;
            int countLight;
            List<MeshFilter> tempLight = new List<MeshFilter>();
            List<LightTree.LightStatus> tmpStatus = new List<LightTree.LightStatus>();
            float scale = 0;
            bool change = false;
            for (int i = 0; i < countChain; i++){
                temp = transform.GetChild(i);
                countLight = temp.GetChildCount();
                tempLight.Clear();
                // Chains alternate direction: even-indexed chains store their lights in child
                // order and odd-indexed chains in reverse. Modes that walk a chain by index, such
                // as Cascade, therefore run opposite ways on neighbouring chains.
                change = !change;
                if(change){
                    for (int j = 0; j < countLight; j++){
                        CreateLight(j, temp, tempLight, tmpStatus, countLight, scale);
                    }
                }else{
                    for (int j = countLight-1; j >= 0; j--)
                    {
                        CreateLight(j, temp, tempLight, tmpStatus, countLight, scale);
                    }
                }
                // chain[i] exists at this point because exactly one Chain is added per iteration,
                // in index order.
                chain.Add(new Chain());
                chain[i].light.AddRange(tempLight);
                chain[i].status.AddRange(tmpStatus);
            }
            // Pause is set before calling Change so that the flagged mode, Simple by default, is
            // started at once: Change fades everything out and schedules that mode's Init method.
            status = Status.Pause;
            Change();
            // The seeds become percentages to compare with integer rolls from Random.Range(0,
            // 100); for example, 0.8 becomes 80.
            randomSeed01 *= 100f;
            randomChainSeed01 *= 100f;
            randomColorSeed01 *= 100f;
        }
    }
    /// <summary>
    /// Prepares child n of chain transform temp. It applies a random rotation of 0 to 90 degrees
    /// about the local up axis and a random x and z scale between scaleMin and scaleMax times the
    /// current x scale, with y fixed at 1. It also sets colour colorSimple[indColor] with alpha
    /// unchanged, then appends the MeshFilter and a Show state to the caller's lists. The scale
    /// argument is only overwritten locally.
    /// </summary>
    void CreateLight(int n, Transform temp, List<MeshFilter> tempLight, List<LightTree.LightStatus> tmpStatus, int countLight, float scale){
        float scaleMinTmp = scaleMin * temp.GetChild(n).localScale.x;
        float scaleMaxTmp = scaleMax * temp.GetChild(n).localScale.x;
        temp.GetChild(n).RotateAroundLocal(Vector3.up, Random.Range(0f, 90f));
        scale = Random.Range(scaleMinTmp, scaleMaxTmp);
        temp.GetChild(n).localScale = new Vector3(scale, 1, scale);
        MeshFilter tempLightMesh = temp.GetChild(n).GetComponent<MeshFilter>();
        tempLight.Add(tempLightMesh);
        // Stored in the shared mesh field because ColorChange works on that field.
        mesh = tempLightMesh.mesh;
        ColorChange(colorSimple[indColor]);
        tmpStatus.Add(LightStatus.Show);
    }

	#region CheckExceptions Status
    /// <summary>
    /// Each Check method acts only when its own flag is set: it moves the flags on to the next mode
    /// of the ring and returns true. If the next mode has a non-zero length, it sets Pause so the
    /// next Change starts that mode. With a zero length it calls the next Check directly to pass
    /// over that mode.
    /// </summary>
    bool CheckSimple(){
        if(simple){
            if(timeLengthThroughOne != 0){
                throughOne = true;
                cascade = false;
                simple = false;
                randomSimple = false;
                randomChain = false;
                randomColor = false;
                status = Status.Pause;
                return true;
            }else{
                throughOne = true;
                cascade = false;
                simple = false;
                randomSimple = false;
                randomChain = false;
                randomColor = false;
                CheckThroughOne();
                return true; 
            }
        }
        return false;
    }
    /// <summary>
    /// Moves ThroughOne on to Cascade.
    /// </summary>
    bool CheckThroughOne(){
        if(throughOne){
            if(timeLengthCascade != 0){
                cascade = true;
                throughOne = false;
                simple = false;
                randomSimple = false;
                randomChain = false;
                randomColor = false;
                status = Status.Pause;
                return true;
            }else{
                cascade = true;
                throughOne = false;
                simple = false;
                randomSimple = false;
                randomChain = false;
                randomColor = false;
                CheckCascade();
                return true; 
            }
        }
        return false;
    }
    /// <summary>
    /// Moves Cascade on to RandomSimple.
    /// </summary>
    bool CheckCascade(){
        if(cascade){
            if(timeLengthRandom != 0){
                randomSimple = true;
                throughOne = false;
                simple = false;
                cascade = false;
                randomChain = false;
                status = Status.Pause;
                return true;
            }else{
                randomSimple = true;
                throughOne = false;
                simple = false;
                cascade = false;
                randomChain = false;
                randomColor = false;
                CheckRandom();
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Moves RandomSimple on to RandomChain.
    /// </summary>
    bool CheckRandom(){
        if(randomSimple){
            if(timeLengthRandomChain != 0){
                randomChain = true;
                simple = false;
                throughOne = false;
                cascade = false;
                randomSimple = false;
                randomColor = false;
                status = Status.Pause;
                return true;
            }else{
                randomChain = true;
                simple = false;
                throughOne = false;
                cascade = false;
                randomSimple = false;
                randomColor = false;
                CheckRandomChain();
                return true;   
            }
        }
        return false;
    }
    /// <summary>
    /// Moves RandomChain on to RandomColor.
    /// </summary>
    bool CheckRandomChain(){
        if(randomChain){
            if(timeLengthRndColor != 0){
                randomColor = true;
                simple = false;
                throughOne = false;
                cascade = false;
                randomSimple = false;
                randomChain = false;
                status = Status.Pause;
                return true;
            }else{
                randomColor = true;
                simple = false;
                throughOne = false;
                cascade = false;
                randomSimple = false;
                randomChain = false;
                CheckRandomColor();
                return true;   
            }
        }
        return false;
    }
    /// <summary>
    /// Closes the ring by moving RandomColor back to Simple.
    /// </summary>
    bool CheckRandomColor(){
        if(randomColor){
            if(timeLengthSimple != 0){
                simple = true;
                throughOne = false;
                cascade = false;
                randomSimple = false;
                randomChain = false;
                randomColor = false;
                status = Status.Pause;
                return true;
            }else{
                simple = true;
                throughOne = false;
                cascade = false;
                randomSimple = false;
                randomChain = false;
                randomColor = false;
                CheckSimple();
                return true;   
            }
        }
        return false;
    }
    #endregion

    /// <summary>
    /// Runs every frame before the mode step. If the flagged mode is neither running nor already
    /// fading out, it enters HideAll, schedules the mode's Init after its fade time, and loads
    /// countCycles and fade for that mode. Once countCycles is zero or less, it asks the Check
    /// methods to advance.
    /// </summary>
    void Change(){
        // Cascade alone uses cascadeSpeed both as the delay before its Init method and as its fade
        // basis.
        if(cascade && status != Status.Cascade && status != Status.HideAll){
			status = Status.HideAll;
            Invoke("InitCascade", cascadeSpeed);
            countCycles = timeLengthCascade;
            fade = 1/(cascadeSpeed/0.1f) + 0.01f;
        }
        if(throughOne && status != Status.ThroughOne && status != Status.HideAll){
			status = Status.HideAll;
            Invoke("InitTroughtOne", timeFadeThroughOne);
            // The same step sets how fast HideAll clears the previous mode. For example,
            // timeFadeThroughOne 0.3 gives 1/3 + 0.01, about 0.343, so about three ticks.
            fade = 1/(timeFadeThroughOne/0.1f) + 0.01f;
            countCycles = timeLengthThroughOne;
        }
        if(simple && status != Status.Simple && status != Status.HideAll){
			status = Status.HideAll;
            Invoke("InitSimple", timeFadeSimple);
            fade = 1/(timeFadeSimple/0.1f) + 0.01f;
            countCycles = timeLengthSimple;
        }
        if(randomSimple && status != Status.RandomSimple && status != Status.HideAll){
			status = Status.HideAll;
            Invoke("InitRandomSimple", timeFadeRandom);
            fade = 1/(timeFadeRandom/0.1f) + 0.01f;
            countCycles = timeLengthRandom;
        }
        if(randomChain && status != Status.RandomChain && status != Status.HideAll){
			status = Status.HideAll;
            Invoke("InitRandomChain", timeFadeRandomChain);
            fade = 1/(timeFadeRandomChain/0.1f) + 0.01f;
            countCycles = timeLengthRandomChain;
        }
        if(randomColor && status != Status.RandomColor && status != Status.HideAll){
			status = Status.HideAll;
            Invoke("InitRandomColor", timeFadeRndColor);
            fade = 1/(timeFadeRndColor/0.1f) + 0.01f;
            countCycles = timeLengthRndColor;
        }
        // Each Check returns false unless its own flag is set, so the && chain stops at the one
        // matching the current mode.
        if(countCycles <=0){
            if(!CheckCascade() && !CheckThroughOne() && !CheckSimple() && !CheckRandom() && !CheckRandomChain())
                CheckRandomColor();
        }
    }

    /// <summary>
    /// Change runs first, so a mode switch decided this frame starts fading out at once. After that
    /// only the current status's step method runs, and only while lightStatus shows a fade in
    /// progress.
    /// </summary>
    void Update()
    {
        Change();
        if(status == Status.Simple){
            if (lightStatus == LightStatus.Hide || lightStatus == LightStatus.Show)
            {
                Simple();
            }
        }else if(status == Status.ThroughOne){
            // ThroughOne also runs while lightStatus is IdleShow or IdleHide, since it uses those
            // values to record that only one side of its swap has finished.
            if(lightStatus != LightStatus.Idle){
                ThroughOne();
            }
        }else if(status == Status.Cascade){
            if (lightStatus == LightStatus.Hide || lightStatus == LightStatus.Show){
                Cascade();
            }
        }else if(status == Status.RandomSimple){
            if (lightStatus == LightStatus.Hide || lightStatus == LightStatus.Show){
                RandomSimple();
            }
        }else if(status == Status.RandomChain){
            if (lightStatus == LightStatus.Hide || lightStatus == LightStatus.Show){
                RandomChain();
            }
        }else if(status == Status.RandomColor){
            if (lightStatus == LightStatus.Hide || lightStatus == LightStatus.Show){
                RandomColor();
            }
        }
        // During HideAll every light fades toward zero alpha on the same 0.05 s throttle. The
        // result is ignored because the scheduled Init method, not the fade, ends this phase.
        if (status == Status.HideAll && lastTime < Time.time){
            for (int i = 0; i < chain.Count; i++)
            {
                for (int j = 0; j < chain[i].light.Count; j++){
                    mesh = chain[i].light[j].mesh;
                        VertexAlphaHide(fade);
                    chain[i].light[j].mesh = mesh;
                }
            }
            lastTime = Time.time + 0.05f;
        }
    }

    /// <summary>
    /// Starts Simple with every light fading in, from colour index 0. Simple itself reads only the
    /// global lightStatus, not the per-light states set here.
    /// </summary>
    void InitSimple(){
        status = Status.Simple;
        lightStatus = LightStatus.Show;
        // Drops any Change method the previous mode still had scheduled.
        Cancel();
        for (int i = 0; i < chain.Count; i++)
        {
            for (int j = 0; j < chain[i].light.Count; j++){
                chain[i].status[j] = LightStatus.Show;
            }
        }
        indColor = 0;
    }
    void InitTroughtOne(){
        status = Status.ThroughOne;
        lightStatus = LightStatus.Show;
        Cancel();
        for (int i = 0; i < chain.Count; i++)
        {
            // Pairs positions 0-1, 2-3 and so on: the first light of each pair hides and the
            // second shows. With an odd count, the last light is not in a pair and keeps its
            // previous state.
            for (int j = 0; j < chain[i].light.Count-1; j+=2){
                    chain[i].status[j] = LightStatus.Hide;
                    chain[i].status[j + 1] = LightStatus.Show;
            }
        }
        indColor = 0;
    }
    /// <summary>
    /// Every light starts idle and hidden with the cascade colour, and only position 0 of each
    /// chain is set to Show, so the wave starts there.
    /// </summary>
    void InitCascade(){
        status = Status.Cascade;
        lightStatus = LightStatus.Show;
        Cancel();
        for (int i = 0; i < chain.Count; i++){
            for (int j = 0; j < chain[i].light.Count; j++){
                chain[i].status[j] = LightStatus.IdleHide;
                mesh = chain[i].light[j].mesh;
                ColorChange(colorCascade);
                chain[i].light[j].mesh = mesh;
            }
                // Position 0 is the first child in even chains and the last child in odd ones,
                // because of the order chosen in Start.
                chain[i].status[0] = LightStatus.Show;
        }
        indColor = 0;
    }
    /// <summary>
    /// Rolls once per light. A winning light shows, and when at least three lights follow it, the
    /// next two are kept hidden and skipped, which keeps lit lights apart.
    /// </summary>
    void InitRandomSimple(){
        status = Status.RandomSimple;
        lightStatus = LightStatus.Show;
        Cancel();
        int rnd;
        for (int i = 0; i < chain.Count; i++){
            for (int j = 0; j < chain[i].light.Count; j++){
                rnd = Random.Range(0, 100);
                if(rnd >= randomSeed01){
                    chain[i].status[j] = LightStatus.Show;
                    if(j+3 < chain[i].light.Count){
                        chain[i].status[j+1] = LightStatus.IdleHide;
                        chain[i].status[j+2] = LightStatus.IdleHide;
                        j += 2;                        
                    }
                }else{
                        chain[i].status[j] = LightStatus.IdleHide;
                }
                // After a skip, j already points two positions further on, so this recolours that
                // light rather than the one rolled. The colour keeps the light's current alpha.
                mesh = chain[i].light[j].mesh;
                ColorChange(colorRandom[0]);
                chain[i].light[j].mesh = mesh;
            }
        }
        indColor = 0;
    }
    /// <summary>
    /// Same selection as InitRandomSimple, using randomColorSeed01, but each visited light gets a
    /// random palette entry, so colours are mixed from the start.
    /// </summary>
    void InitRandomColor(){
        status = Status.RandomColor;
        lightStatus = LightStatus.Show;
        Cancel();
        int rnd;
        for (int i = 0; i < chain.Count; i++){
            for (int j = 0; j < chain[i].light.Count; j++){
                rnd = Random.Range(0, 100);
                if(rnd >= randomColorSeed01){
                    chain[i].status[j] = LightStatus.Show;
                    if(j+3 < chain[i].light.Count){
                        chain[i].status[j+1] = LightStatus.IdleHide;
                        chain[i].status[j+2] = LightStatus.IdleHide;
                        j += 2;                        
                    }
                }else{
                        chain[i].status[j] = LightStatus.IdleHide;
                }
                mesh = chain[i].light[j].mesh;
                ColorChange(colorRndColor[Random.Range(0, colorRndColor.Length)]);
                chain[i].light[j].mesh = mesh;
            }
        }
        indColor = 0;
    }
    /// <summary>
    /// Lights whole chains with one roll per chain: chain 0 always shows, chain 1 always stays
    /// hidden, and any other chain shows when its roll exceeds randomChainSeed01.
    /// </summary>
    void InitRandomChain(){
        status = Status.RandomChain;
        lightStatus = LightStatus.Show;
        Cancel();
        int rnd;
        for (int i = 0; i < chain.Count; i++)
        {
            rnd = Random.Range(0, 100);
            for (int j = 0; j < chain[i].light.Count; j++){
                if((rnd > randomChainSeed01 || i == 0) && i != 1){
                    chain[i].status[j] = LightStatus.Show;
                }else{
                    chain[i].status[j] = LightStatus.IdleHide;
                }
                mesh = chain[i].light[j].mesh;
                ColorChange(colorRandomChain[0]);
                chain[i].light[j].mesh = mesh;
            }
        }
        indColor = 0;
    }
    /// <summary>
    /// One fade tick: Hide lights fade out, and Show lights take colorRandom[indColor] and fade in.
    /// The first light to finish sets lightStatus to Idle, so Update stops calling this method. Any
    /// light still mid-fade then waits at its current alpha until ChangeRandom resets lightStatus.
    /// </summary>
    void RandomSimple(){
        if(lastTime < Time.time){
            for (int i = 0; i < chain.Count; i++){
                for (int j = 0; j < chain[i].light.Count; j++){
                    mesh = chain[i].light[j].mesh;
                    if(chain[i].status[j] == LightStatus.Hide){
                        if(VertexAlphaHide(fade)){
                            chain[i].status[j] = LightStatus.IdleHide;
                            lightStatus = LightStatus.Idle;
                        }
                    }else if(chain[i].status[j] == LightStatus.Show){
                        ColorChange(colorRandom[indColor]);
                        if(VertexAlphaShow(fade)){
                            chain[i].status[j] = LightStatus.IdleShow;
                            lightStatus = LightStatus.Idle;
                        }
                    }
                    chain[i].light[j].mesh = mesh;
                }
            }
            lastTime = Time.time + 0.05f;
            // Scheduled once, because this method is not called again while lightStatus stays
            // Idle.
            if(lightStatus == LightStatus.Idle)
                Invoke("ChangeRandom", timeChangeRandom);
        }
    }
    /// <summary>
    /// Starts the next random cycle. Each idle hidden light is re-rolled, finished lit lights are
    /// set to hide, and the colour index advances with wrap-around. The guard skips the call if
    /// lightStatus is no longer Idle.
    /// </summary>
    void ChangeRandom(){
        if(lightStatus == LightStatus.Idle){
            lightStatus = LightStatus.Show;
            int rnd;
            for (int i = 0; i < chain.Count; i++)
            {
                for (int j = 0; j < chain[i].light.Count; j++){
                    rnd = Random.Range(0, 100);
                    if(chain[i].status[j] == LightStatus.IdleHide && rnd >= randomSeed01){
                        chain[i].status[j] = LightStatus.Show;
                        // A newly chosen light turns off its next two neighbours if they are lit
                        // or lighting, then skips them. If fewer than two lights follow j, the
                        // neighbours are left alone.
                        if(j+2 < chain[i].light.Count){
                            if(chain[i].status[j+1] == LightStatus.IdleShow || chain[i].status[j+1] == LightStatus.Show)
                                chain[i].status[j+1] = LightStatus.Hide;
                            if(chain[i].status[j+2] == LightStatus.IdleShow || chain[i].status[j+2] == LightStatus.Show)
                                chain[i].status[j+2] = LightStatus.Hide;
                            j += 2;                        
                        }
                    }else if(chain[i].status[j] == LightStatus.IdleShow){
                        chain[i].status[j] = LightStatus.Hide;
                    }
                }
            }
            // Wraps after the last entry: with three colours, indColor goes 0, 1, 2, 0.
            if(colorRandom.Length-1 > indColor){
                indColor += 1;
            }else{
                indColor = 0;
            }
            countCycles -= 1;
        }
    }
    /// <summary>
    /// Like RandomSimple, except that showing lights keep their colour. A light that has just faded
    /// out is recoloured with the next palette entry; ColorChange keeps the current alpha, now 0,
    /// so the new colour appears only when the light next shows.
    /// </summary>
    void RandomColor(){
        if(lastTime < Time.time){
            for (int i = 0; i < chain.Count; i++){
                for (int j = 0; j < chain[i].light.Count; j++){
                    mesh = chain[i].light[j].mesh;
                    if(chain[i].status[j] == LightStatus.Hide){
                        if(VertexAlphaHide(fade)){
                            chain[i].status[j] = LightStatus.IdleHide;
                            lightStatus = LightStatus.Idle;
                            if(colorRndColor.Length-1 > indColor){
                                indColor += 1;
                            }else{
                                indColor = 0;
                            }
                            ColorChange(colorRndColor[indColor]);
                        }
                    }else if(chain[i].status[j] == LightStatus.Show){
                        if(VertexAlphaShow(fade)){
                            chain[i].status[j] = LightStatus.IdleShow;
                            lightStatus = LightStatus.Idle;
                        }
                    }
                    chain[i].light[j].mesh = mesh;
                }
            }
            lastTime = Time.time + 0.05f;
            if(lightStatus == LightStatus.Idle)
                Invoke("ChangeRandomColor", timeChangeRndColor);
        }
    }
    /// <summary>
    /// Same re-roll as ChangeRandom, using randomColorSeed01. It leaves indColor alone because
    /// RandomColor advances it each time a light finishes hiding.
    /// </summary>
    void ChangeRandomColor(){
        if(lightStatus == LightStatus.Idle){
            lightStatus = LightStatus.Show;
            int rnd;
            for (int i = 0; i < chain.Count; i++)
            {
                for (int j = 0; j < chain[i].light.Count; j++){
                    rnd = Random.Range(0, 100);
                    if(chain[i].status[j] == LightStatus.IdleHide && rnd >= randomColorSeed01){
                        chain[i].status[j] = LightStatus.Show;
                        if(j+2 < chain[i].light.Count){
                            if(chain[i].status[j+1] == LightStatus.IdleShow || chain[i].status[j+1] == LightStatus.Show)
                                chain[i].status[j+1] = LightStatus.Hide;
                            if(chain[i].status[j+2] == LightStatus.IdleShow || chain[i].status[j+2] == LightStatus.Show)
                                chain[i].status[j+2] = LightStatus.Hide;
                            j += 2;                        
                        }
                    }else if(chain[i].status[j] == LightStatus.IdleShow){
                        chain[i].status[j] = LightStatus.Hide;
                    }
                }
            }
            countCycles -= 1;
        }
    }
    /// <summary>
    /// Runs a wave along each chain. When a showing light is fully lit it passes Show to the next
    /// position; after the last light, position 0 is set to Hide and a darkening wave follows the
    /// same way. When the last light has faded out, position 0 shows again and one cycle is
    /// counted.
    /// </summary>
    void Cascade(){
        if(lastTime < Time.time){
            for (int i = 0; i < chain.Count; i++){
                for (int j = 0; j < chain[i].light.Count; j++){
                    mesh = chain[i].light[j].mesh;
                    if(chain[i].status[j] == LightStatus.Hide){
                        if(VertexAlphaHide(fade)){
                            if(j >= chain[i].light.Count-1){
                                chain[i].status[j] = LightStatus.IdleHide;
                                chain[i].status[0] = LightStatus.Show;
                                ColorChange(colorCascade);
                                lightStatus = LightStatus.Idle;
                            }else{
                                ColorChange(colorCascade);
                                // j counts upward, so the light set here is handled later in this
                                // same loop and starts fading on the same tick.
                                chain[i].status[j+1] = LightStatus.Hide;
                                chain[i].status[j] = LightStatus.IdleHide;
                            }
                        }
                    }else if(chain[i].status[j] == LightStatus.Show){
                        if(VertexAlphaShow(fade)){
                            if(j >= chain[i].light.Count-1){
                                chain[i].status[j] = LightStatus.IdleShow;
                                chain[i].status[0] = LightStatus.Hide;
                            }else{
                                chain[i].status[j+1] = LightStatus.Show;
                                chain[i].status[j] = LightStatus.IdleShow;
                            }
                        }
                    }
                    chain[i].light[j].mesh = mesh;
                }
            }
            lastTime = Time.time + 0.05f;
            // Cascade counts the cycle here instead of scheduling a Change method, and resetting
            // lightStatus lets the next wave start on the next tick. The count drops once per
            // tick, however many chains finished.
            if(lightStatus == LightStatus.Idle){
                countCycles -= 1;
                lightStatus = LightStatus.Show;
            }
        }
    }

    /// <summary>
    /// Fades the hiding and showing lights of each pair. A finished hide moves lightStatus to
    /// IdleHide and a finished show moves it to IdleShow. Once both sides have finished, it becomes
    /// Idle and ChangeThroughOne is scheduled.
    /// </summary>
    void ThroughOne(){
        if(lastTime < Time.time){
            for (int i = 0; i < chain.Count; i++){
                for (int j = 0; j < chain[i].light.Count; j++){
                    mesh = chain[i].light[j].mesh;
                    if(chain[i].status[j] == LightStatus.Hide){
                        if(VertexAlphaHide(fade)){
                            if(lightStatus != LightStatus.Idle){
                                if(lightStatus == LightStatus.IdleShow){
                                    lightStatus = LightStatus.Idle;
                                }else{
                                    lightStatus = LightStatus.IdleHide;
                                }
                            }
                            chain[i].status[j] = LightStatus.IdleHide;
                        }
                    }else if(chain[i].status[j] == LightStatus.Show){
                        ColorChange(colorThroughOne[indColor]);
                        if(VertexAlphaShow(fade)){
                            if(lightStatus != LightStatus.Idle){
                                if(lightStatus == LightStatus.IdleHide){
                                    lightStatus = LightStatus.Idle;
                                }else{
                                    lightStatus = LightStatus.IdleShow;
                                }
                            }
                            chain[i].status[j] = LightStatus.IdleShow;
                        }
                    }
                    chain[i].light[j].mesh = mesh;
                }
            }
            lastTime = Time.time + 0.05f;
            if(lightStatus == LightStatus.Idle)
                Invoke("ChangeThroughOne", timeChangeThroughOne);
        }
    }
    /// <summary>
    /// All lights move together under the global lightStatus: they fade out while it is Hide or
    /// IdleHide, and fade in with colorSimple[indColor] while it is Show or IdleShow. The idle
    /// values are included in these tests so that the lights after the first one to finish still
    /// complete in this pass.
    /// </summary>
    void Simple()
    {
        if(lastTime < Time.time){
            for (int i = 0; i < chain.Count; i++){
                for (int j = 0; j < chain[i].light.Count; j++){
                    mesh = chain[i].light[j].mesh;
                    if(lightStatus == LightStatus.Hide || lightStatus == LightStatus.IdleHide){
                        if(VertexAlphaHide(fade)){
                            lightStatus = LightStatus.IdleHide;
                        }
                    }else if(lightStatus == LightStatus.Show || lightStatus == LightStatus.IdleShow){
                        ColorChange(colorSimple[indColor]);
                        if(VertexAlphaShow(fade)){
                            lightStatus = LightStatus.IdleShow;
                        }
                    }
                    chain[i].light[j].mesh = mesh;
                }
            }
            lastTime = Time.time + 0.05f;
            // ChangeSimple is scheduled once; Update stops calling Simple while lightStatus is
            // idle.
            if(lightStatus == LightStatus.IdleShow || lightStatus == LightStatus.IdleHide)
                Invoke("ChangeSimple", timeChangeSimple);
        }
    }
    /// <summary>
    /// A light that finishes fading in goes straight to Hide rather than IdleShow. Lit chains
    /// therefore fade out in the next cycle while ChangeRandomChain lights newly chosen ones.
    /// </summary>
    void RandomChain(){
        if(lastTime < Time.time){
            for (int i = 0; i < chain.Count; i++){
                for (int j = 0; j < chain[i].light.Count; j++){
                    mesh = chain[i].light[j].mesh;
                    if(chain[i].status[j] == LightStatus.Hide){
                        if(VertexAlphaHide(fade)){
                            lightStatus = LightStatus.Idle;
                            chain[i].status[j] = LightStatus.IdleHide;
                        }
                    }else if(chain[i].status[j] == LightStatus.Show){
                        ColorChange(colorRandomChain[indColor]);
                        if(VertexAlphaShow(fade)){
                            lightStatus = LightStatus.Idle;
                            chain[i].status[j] = LightStatus.Hide;
                        }
                    }
                    chain[i].light[j].mesh = mesh;
                }
            }
            lastTime = Time.time + 0.05f;
            if(lightStatus == LightStatus.Idle)
                Invoke("ChangeRandomChain", timeChangeRandomChain);
        }
    }
    /// <summary>
    /// Chooses chains to light among those whose first light is idle and hidden, with one roll per
    /// chain. If no roll wins, every such chain is lit, so whenever one chain is idle and hidden,
    /// at least one chain lights.
    /// </summary>
    void ChangeRandomChain(){
        if(lightStatus == LightStatus.Idle){
            lightStatus = LightStatus.Show;
            int rnd;
            bool same = false;
            for (int i = 0; i < chain.Count; i++)
            {
                if(chain[i].status[0] == LightStatus.IdleHide){
                    rnd = Random.Range(0, 100);
                    if(rnd > randomChainSeed01){
                        same = true;
                        for (int j = 0; j < chain[i].light.Count; j++){
                            chain[i].status[j] = LightStatus.Show;
                        }
                    }
                }
            }
            if(!same){
                for (int i = 0; i < chain.Count; i++)
                {
                    if(chain[i].status[0] == LightStatus.IdleHide){
                        for (int j = 0; j < chain[i].light.Count; j++){
                            chain[i].status[j] = LightStatus.Show;
                        }
                    }
                }
            }
            if(colorRandomChain.Length-1 > indColor){
                indColor += 1;
            }else{
                indColor = 0;
            }
            countCycles -= 1;
        }
    }
    /// <summary>
    /// Swaps each pair: finished hidden lights now show, and finished lit lights hide, using the
    /// next colour. lastTime is cleared so the next Update runs a fade tick at once instead of
    /// waiting for the throttle.
    /// </summary>
    void ChangeThroughOne(){
        if(lightStatus == LightStatus.Idle){
            lightStatus = LightStatus.Show;
            if(colorThroughOne.Length-1 > indColor){
                indColor += 1;
            }else{
                indColor = 0;
            }
            lastTime = 0;
            for (int i = 0; i < chain.Count; i++){
                for (int j = 0; j < chain[i].light.Count; j++){
                    if(chain[i].status[j] == LightStatus.IdleHide){
                        chain[i].status[j] = LightStatus.Show;
                    }else if(chain[i].status[j] == LightStatus.IdleShow){
                        chain[i].status[j] = LightStatus.Hide;
                    }
                }
            }
            countCycles -= 1;
        }
    }
    /// <summary>
    /// Flips the global state after the rest period: shown lights start hiding, and hidden lights
    /// start showing in the next colour. Only the hidden-to-shown flip counts a cycle, so one cycle
    /// is a full show and hide.
    /// </summary>
    void ChangeSimple(){
        if(lightStatus == LightStatus.IdleShow){
            lightStatus = LightStatus.Hide;
        }else if(lightStatus == LightStatus.IdleHide){
            lightStatus = LightStatus.Show;
            if(colorSimple.Length-1 > indColor){
                indColor += 1;
            }else{
                indColor = 0;
            }
            countCycles -= 1;
        }
    }

    /// <summary>
    /// Sets the first four vertex colours of the shared mesh to colorSet, giving all four the alpha
    /// of vertex 0, so a recolour never changes visibility. The mesh needs at least four vertex
    /// colours.
    /// </summary>
    void ColorChange(Color colorSet){
        Color[] meshColor = mesh.colors;
        colorSet.a = meshColor[0].a;
        for (int j = 0; j < 4; j++){
            meshColor[j] = colorSet;
        }
        mesh.colors = meshColor;
    }
    /// <summary>
    /// Lowers the alpha of the first four vertex colours by fade, clamping at 0, and returns true
    /// only when none of the four stayed above 0. For example, alpha 0.6 with fade 0.51 leaves 0.09
    /// and returns false; the next call clamps to 0 and returns true.
    /// </summary>
    bool VertexAlphaHide(float fade){
        Color[] meshColor = mesh.colors;
        bool type1 = true;
        for (int j = 0; j < 4; j++){
            if(meshColor[j].a - fade > 0){
                meshColor[j].a -= fade;
                type1 = false;
            }else{
                meshColor[j].a = 0;
            }
        }
        mesh.colors = meshColor;
        return type1;
    }
    /// <summary>
    /// Mirror of VertexAlphaHide: raises alpha by fade, clamps at 1, and returns true once all four
    /// values are at 1.
    /// </summary>
    bool VertexAlphaShow(float fade){
        Color[] meshColor = mesh.colors;
        bool type1 = true;
        for (int j = 0; j < 4; j++){
            if(meshColor[j].a + fade < 1){
                meshColor[j].a += fade;
                type1 = false;
            }else{
                meshColor[j].a = 1;
            }
        }
        mesh.colors = meshColor;
        return type1;
    }

    /// <summary>
    /// Called by every Init method so that a Change method scheduled by the previous mode cannot
    /// fire after the switch and alter the new mode's lights, colour index or cycle count.
    /// </summary>
    void Cancel(){
        CancelInvoke("ChangeRandomColor");
        CancelInvoke("ChangeRandom");
        CancelInvoke("ChangeThroughOne");
        CancelInvoke("ChangeSimple");
        CancelInvoke("ChangeRandomChain");
    }
}
