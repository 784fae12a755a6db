/*
 * Serializable struct that pairs a node GameObject with a speed value.
 */
using System;
using UnityEngine;

[System.Serializable]
public struct NodeListClass
{
    public GameObject Node;
    public float Speed;
}
