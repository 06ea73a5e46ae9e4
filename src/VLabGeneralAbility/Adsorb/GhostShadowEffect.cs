/*
 * Builds a translucent ghost copy of an object by merging every child mesh into one mesh under a
 * new child object, rendered with a new material from one of the manager's shaders. Create must
 * run first, because Show returns early and Dispose frees nothing until it has set the renderer.
 * Show resets the rim colour's alpha to 1. Hide deactivates the whole object, and Dispose destroys
 * the mesh and material made in Create before destroying the object itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HighlightingSystem;
using UnityEngine.Events;

namespace VLabGeneralAbility.Adsorb
{
    public class GhostShadowEffect : AdsorbEffect
    {
        /// <summary>
        /// 材质参数
        /// </summary>
        [Range(-1f,2f)]
        public float Intension = 1.0f;

        /// <summary>
        /// Unlike the shaders read from AdsorbEffectManager, this field is not assigned or read
        /// here.
        /// </summary>
        private UnityEngine.Shader ghostShader;
        private MeshRenderer effectMeshRender;
        public float disappearDuration;
        Coroutine hideCoroutine;

        public override void Create(GameObject _source, float _time, Color _rimColor = new Color(), string _layer = "LabObject", int matIndex = 0)
        {
            // When _layer is empty, this object's layer is left unchanged, while the mesh child
            // still gets LabObject.
            if (!string.IsNullOrEmpty(_layer))
                this.gameObject.layer = LayerMask.NameToLayer(_layer);

            transform.position = _source.transform.position;
            disappearDuration = _time;

            // 鬼影创建过程旋转不正确
            Quaternion tmpRotation = _source.transform.rotation;
            _source.transform.rotation = Quaternion.identity;

            MeshFilter[] meshList = _source.GetComponentsInChildren<MeshFilter>();

            var combineMeshList = new CombineInstance[meshList.Length];

            for (var i = 0; i < meshList.Length; i++)
            {
                combineMeshList[i].mesh = meshList[i].sharedMesh;
                // Each matrix maps a mesh's vertices from its own space into this object's local
                // space, so the merged mesh lines up when placed under this transform.
                combineMeshList[i].transform = transform.worldToLocalMatrix * meshList[i].transform.localToWorldMatrix;
            }

            _source.transform.rotation = tmpRotation;

            GameObject newMeshPart = new GameObject("GhostShadow") { layer = string.IsNullOrEmpty(_layer) ? LayerMask.NameToLayer("LabObject") : LayerMask.NameToLayer(_layer) };
            var _meshFilter = newMeshPart.AddComponent<MeshFilter>();
            var _meshRenderer = newMeshPart.AddComponent<MeshRenderer>();

            _meshFilter.mesh = new Mesh();
            // Passing true merges everything into a single submesh, which lets the one material
            // below cover the whole ghost.
            _meshFilter.mesh.CombineMeshes(combineMeshList, true);

            // Index 1 selects the DoubleTransparent shader; 0 and any other value use the Xray
            // shader.
            switch (matIndex)
            {
                case 0:
                    _meshRenderer.material = new Material(AdsorbEffectManager.GetGhostShader);
                    break;
                case 1:
                    _meshRenderer.material = new Material(AdsorbEffectManager.GetDGhostShader);
                    break;
                default:
                    _meshRenderer.material = new Material(AdsorbEffectManager.GetGhostShader);
                    break;
            }

            _meshRenderer.material.SetColor("_RimColor", _rimColor);
            _meshRenderer.material.SetFloat("_Intension", Intension);
            // The child copies this transform's scale, position and rotation before being
            // parented.
            newMeshPart.transform.localScale = transform.localScale;
            newMeshPart.transform.position = transform.position;
            newMeshPart.transform.rotation = transform.rotation;
            newMeshPart.transform.SetParent(transform);
            effectMeshRender = _meshRenderer;

            // 此脚本阻止该物体被高亮，解决添加容器正在预吸附高亮位置变化问题

            HighlighterBlocker highlighterBlocker = newMeshPart.GetComponent<HighlighterBlocker>();

            if (highlighterBlocker == null)
            {
                newMeshPart.AddComponent<HighlighterBlocker>();
            }
        }

        public override void Hide()
        {
            base.Hide();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Fades the rim alpha over disappearDuration. The alpha is multiplied by the remaining
        /// fraction each step, so the fade compounds. With a duration of 0.5 and 0.1-second steps,
        /// alpha goes 1, 0.8, 0.48.
        /// </summary>
        IEnumerator HideThread(UnityAction _action = null)
        {
            if (effectMeshRender == null)
                yield return null;

            float time = disappearDuration;
            float per = 0;
            while (time > 0)
            {
                time -= Time.deltaTime;
                per = time / disappearDuration;
                Color _c = effectMeshRender.material.GetColor("_RimColor");
                _c.a *= per;
                effectMeshRender.material.SetColor("_RimColor", _c);
                yield return new WaitForSeconds(Time.deltaTime);
            }

            yield return new WaitForEndOfFrame();
            // The object is deactivated only when no action is given.
            if(_action == null) gameObject.SetActive(false);

        }

        public override void Show()
        {
            if (effectMeshRender == null) return;

            base.Show();
           
            // Stops a running fade so it cannot lower the alpha again after the reset below.
            if (hideCoroutine != null) StopCoroutine(hideCoroutine);
            var _c = effectMeshRender.material.GetColor("_RimColor");
            _c.a = 1f;
            effectMeshRender.material.SetColor("_RimColor", _c);
        }

        public override void Dispose()
        {
            base.Dispose();

            if (hideCoroutine != null) StopCoroutine(hideCoroutine);
            // The combined mesh and the material made in Create are not freed with the object.
            if (effectMeshRender != null)
            {
                Destroy(effectMeshRender.GetComponent<MeshFilter>().mesh);
                Destroy(effectMeshRender.material);
            }
            Destroy(gameObject);
        }
    }
}
