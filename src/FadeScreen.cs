/*
 * Fades a renderer's material colour, plus optional loading-screen images and texts, between two
 * alpha values over fadeDuration seconds. Start caches the Renderer and, if fadeOnStart is set,
 * fades in from alpha 1 to 0. FadeOut goes from 0 to 1. Both first toggle the loading-screen
 * elements when onlyFadeOut is set. They then start a coroutine that lerps alpha every frame and
 * finally snaps to the target value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FadeScreen : MonoBehaviour
{
    public bool fadeOnStart = true;
    public float fadeDuration = 22f;
    public Color fadeColor;
    public Color defaultImageColor;
    public Color defaultTextColor;
    [Header("Optional")]
    public bool onlyFadeOut = true;
    public Image[] loadingScreenImages; 
    public TextMeshProUGUI[] loadingScreenText;

    public Slider loadingbarSlider;

    private Renderer rend;

    private void Start()
    {
        rend = GetComponent<Renderer>();
        if (fadeOnStart) FadeIn();
    }

    public void FadeIn()
    {
        // With onlyFadeOut, the loading images and texts are hidden at once on fade-in and shown
        // on fade-out, so they are only visible while the screen darkens.
        if (onlyFadeOut)
        {
            foreach (var img in loadingScreenImages)
            {
                img.enabled = false;
            }

            foreach (var txt in loadingScreenText)
            {
                txt.enabled = false;
            }
        }

        Fade(1, 0);
    }

    public void FadeOut()
    {
        if (onlyFadeOut)
        {
            foreach (var img in loadingScreenImages)
            {
                img.enabled = true;
            }

            foreach (var txt in loadingScreenText)
            {
                txt.enabled = true;
            }
        }

        Fade(0, 1);
    }

    private void Fade(float alphaIn, float alphaOut)
    {
        StartCoroutine(FadeRoutine(alphaIn, alphaOut));
    }

    private IEnumerator FadeRoutine(float alphaIn, float alphaOut)
    {
        float timer = 0;

        while (timer <= fadeDuration)
        {
            var col = fadeColor;
            var imageCol = defaultImageColor;
            var txtCol = defaultTextColor;

            // timer / fadeDuration runs from 0 to about 1; with fadeDuration 22 and timer 11, a
            // fade-in gives alpha 0.5. That alpha is applied to the material, image and text
            // colours, and each keeps its own RGB.
            col.a = Mathf.Lerp(alphaIn, alphaOut, timer / fadeDuration);
            imageCol.a = Mathf.Lerp(alphaIn, alphaOut, timer / fadeDuration);
            txtCol.a = Mathf.Lerp(alphaIn, alphaOut, timer / fadeDuration);

            rend.material.SetColor("_BaseColor", col);

            if (loadingScreenImages.Length > 0)
            {
                foreach (var img in loadingScreenImages)
                {
                    img.color = imageCol;
                }
            }
            if (loadingScreenText.Length > 0)
            {
                foreach (var txt in loadingScreenText)
                {
                    txt.color = txtCol;
                }
            }

            timer += Time.deltaTime;
            yield return null;
        }

        // The loop can end with timer just past fadeDuration, so the exact target alpha is set
        // here.
        var col2 = fadeColor;
        var imageCol2 = defaultImageColor;
        var txtCol2 = defaultTextColor;
        col2.a = alphaOut;
        imageCol2.a = alphaOut;
        txtCol2.a = alphaOut;

        rend.material.SetColor("_BaseColor", col2);

        if (loadingScreenImages.Length > 0)
        {
            foreach (var img in loadingScreenImages)
            {
                img.color = imageCol2;
            }
        }
        if (loadingScreenText.Length > 0)
        {
            foreach (var txt in loadingScreenText)
            {
                txt.color = txtCol2;
            }
        }
    }
}
