/*
 * Keeps one stack of dialog chains shared by every Dialog instance: Open may push a new chain, and
 * Close pops the most recent chain and closes each dialog listed in it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Dialog : MonoBehaviour, IDialog
{
        /// <summary>
        /// Static, so all Dialog components share it; the Pop in Close throws
        /// InvalidOperationException when nothing has been pushed.
        /// </summary>
        private static Stack<DialogChain> managedDialog = new Stack<DialogChain>();

        private IEnumerator Start()
        {
                yield break;
        }

        private void Update()
        {
        }

        public virtual void Init()
        {
        }

        public virtual void Open(DialogChain chain = null)
        {
                if (chain == null)
                {
                        managedDialog.Push((chain == null) ? new DialogChain() : chain);
                }
        }

        public virtual void Close()
        {
                DialogChain dialogChain = managedDialog.Pop();
                dialogChain.Dialogs.ForEach(delegate(IDialog s)
                {
                        s.Close();
                });
        }
}
