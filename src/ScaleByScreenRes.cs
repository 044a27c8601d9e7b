/*
 * Sets the localScale of a list of objects once, using a scale that Awake derives from the current
 * screen size relative to a target resolution. Awake checks the targets and precomputes
 * current_Scale. Start and Update both call DoOnce, which applies the scale and disables the
 * component only after at least one non-null object was scaled, so an empty or all-null list is
 * retried every frame.
 */
using UnityEngine;
using System.Collections.Generic;


public class ScaleByScreenRes : MonoBehaviour {

public int Target_Width;
public int Target_Height;

public Vector3 Target_Scale;

public bool Uniform = true;

public List<GameObject> AffectedObjects;

private bool doOnce = false;

private  int current_Width;
private  int current_Height;

private Vector3 current_Scale;
private float xScaleFactor;
private float yScaleFactor;

public void Awake()
{
    if(Target_Width <= 0)
    {
        enabled = false;
        return;
    }
    if(Target_Height <= 0)
    {
        enabled = false;
        return;
    }
    if(Target_Scale.x <= 0 || Target_Scale.y <= 0 || Target_Scale.z <= 0)
    {
        enabled = false;
        return;

    }
            current_Width = Screen.width;
            current_Height = Screen.height;

    // Example: a 1920x1080 screen against a 960x540 target gives factors of 2 and 2.
    xScaleFactor = (float)current_Width / (float)Target_Width;
    yScaleFactor = (float)current_Height / (float)Target_Height;


    if (Uniform)
    {
        float min = Mathf.Min(xScaleFactor, yScaleFactor);
        float max = Mathf.Max(xScaleFactor, yScaleFactor);
        if (min == max)//If both are equal we don't need to xalc uniform
        {
            Uniform = false;
            current_Scale = new Vector3(Target_Scale.x * xScaleFactor, Target_Scale.y * yScaleFactor, Target_Scale.z);
        }
        else
        {//We need to pick a value between these values, I am picking a value and scewing it towards the minimum value
            // With min 1 and max 2, val = (1.1 + 1.8) / 2 = 1.45, which is below the 1.5 midpoint.
            float val = (min * 1.1f + max * 0.9f) / 2;
            current_Scale = new Vector3(Target_Scale.x * val, Target_Scale.y * val, Target_Scale.z);
        }
    }
    else
    {
        // In every branch z is copied unscaled from Target_Scale.
        current_Scale = new Vector3(Target_Scale.x * xScaleFactor, Target_Scale.y * yScaleFactor, Target_Scale.z);
    }

    doOnce = false;
}

public void Start(){
    DoOnce();
}

public void Update(){
    DoOnce();
}

    private void DoOnce()
    {
        if (doOnce) {
            return;
        }
        if (AffectedObjects == null || AffectedObjects.Count == 0){
            return;
        }

        foreach (GameObject obj in AffectedObjects){
            if (obj == null) {
                continue;
            }
            doOnce = true;
            obj.transform.localScale = current_Scale;
        }

        if(doOnce)
        {
            enabled = false;
        }
    }

public override string ToString(){
    return "ScaleByScreenRes on \"" + gameObject.name + "\"";
}
}
