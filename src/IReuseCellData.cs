/*
 * Contract for data objects exposing a readable, writable integer Index.
 */
using UnityEngine;

public interface IReuseCellData {

    int Index { get; set; }
}
