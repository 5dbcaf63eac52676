/*
 * Keeps the queue of cinema contexts, creates each one by the kind of its main script, and
 * advances them every frame in creation order. Update calls each context's Update, collects the
 * finished ones and removes them after the walk. The query methods look contexts up by name or
 * describe them as text.
 */
namespace Ixrelin.Cinema
{
    using System.Collections.Generic;

    /// <summary>シネマ機構</summary>
    public class CinemaController
    {
        /// <summary>イベントキュー</summary>
        LinkedList<CinemaContext> cinemaContextList = new LinkedList<CinemaContext>();

        /// <summary>
        /// UpdateList用リスト
        /// </summary>
        static List<LinkedListNode<CinemaContext>> s_deleteQueue
            = new List<LinkedListNode<CinemaContext>>();

        /// <summary>シネマを生成（CinemaManagerがC#からCreateCinemaにアクセスするときに使用）</summary>
        public void CreateCinema(string name, ScriptInfo stanbyCinema, ScriptInfo cinema, ScriptInfo endCinema, string succession, string arg1, string arg2)
        {
            // A main script whose className is exactly "CutScene" gets a CutSceneContext, and any
            // other gets a ScriptContext. cinema must not be null, since its className is read.
            // Both branches copy the same fields and append the context to the end of the queue.
            if (cinema.className == "CutScene") {
                var context = new CutSceneContext();
                context.name = name;
                context.stanbyCinema = stanbyCinema;
                context.cinema = cinema;
                context.endCinema = endCinema;
                context.succession = succession;
                context.arg1 = arg1;
                context.arg2 = arg2;
                cinemaContextList.AddLast(context);
            } else {
                var context = new ScriptContext();
                context.name = name;
                context.stanbyCinema = stanbyCinema;
                context.cinema = cinema;
                context.endCinema = endCinema;
                context.succession = succession;
                context.arg1 = arg1;
                context.arg2 = arg2;
                cinemaContextList.AddLast(context);
            }
        }

        /// <summary>更新</summary>
        public void Update()
        {
            // The static list is shared by all controllers and cleared at the start of each
            // Update.
            s_deleteQueue.Clear();

            for (LinkedListNode<CinemaContext> node = this.cinemaContextList.First;
                node != null;
                node = node.Next)
            {
                CinemaContext context = node.Value;

                context.Update();

                if (context.IsTaskEnd()) 
                {
                    // Nodes are removed only after the walk, because removing the current node
                    // would clear its Next link and end the loop early.
                    s_deleteQueue.Add(node);
                }                
            }

            for (int i = 0; i < s_deleteQueue.Count; i++)
            {
                this.cinemaContextList.Remove(s_deleteQueue[i]);
            }
        }

        /// <summary>シネマ数を返す</summary>
        public int GetCinemaCount()
        {
            return cinemaContextList.Count;
        }

        /// <summary>指定シネマの実行状態を返す</summary>
        public bool IsTaskExecute(string name)
        {
            for (LinkedListNode<CinemaContext> node = this.cinemaContextList.First;
                 node != null;
                 node = node.Next)
            {
                CinemaContext context = node.Value;
                // Only the first context with a matching name is checked; an unknown name,
                // including one removed after finishing, gives false.
                if (context.name == name) 
                {
                    return context.IsTaskExecute();                    
                }                
            }
            return false;
        }

        /// <summary>シネマ情報一覧を返す</summary>
        public List<string> GetOutputCinemaInfo()
        {
            List<string> list = new List<string>();

            for (LinkedListNode<CinemaContext> node = this.cinemaContextList.First;
                node != null;
                node = node.Next)
            {
                CinemaContext context = node.Value;
                
                // Builds lines like "name : Cls.Method : Cls.Method : suc_Default[4]", skipping
                // any null script and ending with the number from GetStep.
                string str = context.name + " : ";
                if (context.stanbyCinema != null)
                {
                    str += context.stanbyCinema.className + "." + context.stanbyCinema.methodName + " : ";       
                }
                
                if (context.cinema != null)
                {
                    str += context.cinema.className + "." + context.cinema.methodName + " : ";        
                }

                if (context.endCinema != null)
                {
                    str += context.endCinema.className + "." + context.endCinema.methodName + " : ";
                }

                str += context.succession + "[" + context.GetStep() + "]";

                list.Add(str);
            }

            return list;
        }
    }
}
