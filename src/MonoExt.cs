/*
 * Starts several coroutines together on one MonoBehaviour and returns a single Coroutine that
 * finishes when all of them have finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Запустил несколько Coroutins'ов
public static class MonoExt
{
    public static Coroutine StartCoroutines(this MonoBehaviour mono, IEnumerable<IEnumerator> routines)
    {
        return mono.StartCoroutine(ParallelCoroutines(mono, routines));
    }

    public static Coroutine StartCoroutines(this MonoBehaviour mono, params IEnumerator[] routines)
    {
        return mono.StartCoroutine(ParallelCoroutines(mono, routines));
    }

    /// <summary>
    /// Every routine is started before any waiting begins, so they run at the same time rather than
    /// one after another.
    /// </summary>
    private static IEnumerator ParallelCoroutines(MonoBehaviour mono, IEnumerable<IEnumerator> routines)
    {
        var runnings = new List<Coroutine>();
        foreach (var routine in routines)
        {
            runnings.Add(mono.StartCoroutine(routine));
        }
        yield return WaitCoroutines(mono, runnings);
    }
    
    //Дождались завершения всех Coroutins'ов
    public static Coroutine WaitCoroutines(this MonoBehaviour mono, IEnumerable<Coroutine> running)
    {
        return mono.StartCoroutine(WaitParallelCoroutines(mono, running));
    }
    
    /// <summary>
    /// Yielding each running coroutine in turn ends after the slowest one. With routines of 1 s and
    /// 3 s, the loop waits about 3 s. An empty set finishes after the final null frame.
    /// </summary>
    private static IEnumerator WaitParallelCoroutines(MonoBehaviour mono, IEnumerable<Coroutine> runnings)
    {
        foreach (var routine in runnings)
        {
            yield return routine;
        }
        yield return null;
    }
}
