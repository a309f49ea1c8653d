/*
 * Copies a rider's pose onto a ragdoll by placing the ragdoll root at the source's position and
 * rotation, then giving each ragdoll bone the local rotation of the source bone with the same
 * name.
 */
using System.Collections.Generic;
using UnityEngine;

public class Ragdoll
{
    // 'source'を'ragdoll'の子オブジェクトのように見立て、ボーン毎に回転をコピー
    public static void CopyPose(Transform source, Transform ragdoll)
    {
        if (ragdoll)
        {
            // コライダーの中央の位置を合わせる
            ragdoll.position = source.position;
            ragdoll.rotation = source.rotation;

            var dict = new Dictionary<string, Transform>();

            var bones = source.GetComponentsInChildren<Transform>();
            for (int i = 0; i < bones.Length; i++)
            {
                // For duplicate names, the first bone in GetComponentsInChildren order is kept.
                if (!dict.ContainsKey(bones[i].name)) // 例外対策
                {
                    dict.Add(bones[i].name, bones[i]);
                }
            }

            foreach (var b in ragdoll.GetComponentsInChildren<Transform>())
            {
                // source と名前が一緒であれば回転をコピー
                if (dict.ContainsKey(b.name))
                {
                    b.localRotation = dict[b.name].localRotation;
                }
            }
        }

    }
}
