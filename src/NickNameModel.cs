/*
 * Serializable head-word and tail-word lists, stored as two separate lists.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class NickNameModel : ModelBase 
{
    public List<string> HeadWordList;
    public List<string> TailWordList;
}
