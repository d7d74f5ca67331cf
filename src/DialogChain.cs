/*
 * Serializable holder for the list of dialogs that Dialog.Close closes together.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DialogChain
{
        public List<IDialog> Dialogs = new List<IDialog>();
}
