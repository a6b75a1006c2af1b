/*
 * A sleep of a fixed number of milliseconds: running it calls PABCSystem.Sleep(ms). It saves as
 * the operator tag, then group 6, type 129 and ms. OperStmBase.Load dispatches that group and type
 * back to Load here.
 */
using System;
using System.IO;
using System.Collections.Generic;
using PABCSystem;

namespace StmParser
{
    ///<summary> Приостанавливает выполнение программы на постоянное время </summary>
    public sealed class OperConstSleep : OperStmBase
    {
        ///<summary> Время остановки в миллисекундах </summary>
        public int ms;
        
        internal void Calc(ExecutingContext ec)
        {
            PABCSystem.PABCSystem.Sleep(ms);
        }
        
        public OperConstSleep(int ms, StmBlock bl)
        {
            this.ms = ms;
            this.bl = bl;
            this.scr = bl.scr;
        }
        
        public override void Save(BinaryWriter bw)
        {
            // OperStmBase.Load consumes the group and type bytes before calling Load here, so Load
            // reads only ms.
            base.Save(bw);
            bw.Write((byte)6);
            bw.Write((byte)129);
            bw.Write(ms);
        }
        
        /// <summary> Загружает StmBase из уже созданного потока </summary>
        public static new OperStmBase Load(BinaryReader br)
        {
            // The private constructor leaves bl and scr unset, so the loaded statement has no
            // block until they are assigned.
            OperConstSleep s = new OperConstSleep();
            
            s.ms = br.ReadInt32();
            
            return s;
        }
        
        public override IEnumerable<Action<ExecutingContext>> GetCalc() => new Action<ExecutingContext>[] { Calc };
        
        public override string ToString()
        {
            string Result = $"Sleep {ms} //Const";
            return Result;
        }
        
        /// <summary>
        /// Private, so outside code builds instances through the public constructor or Load.
        /// </summary>
        OperConstSleep()
        {
        }
    }
}
