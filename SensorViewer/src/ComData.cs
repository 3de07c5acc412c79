/*
 * Holds a frame's bytes as a mutable list; the copy constructor and Clone copy the bytes into a
 * new list, while Data hands out the live list for callers to change in place.
 */
using System;
using System.Collections.Generic;

namespace SensorViewer
{
    public class ComData : ICloneable
    {
        private List<Byte> _Data;

        public ComData()
        {
            this._Data = new List<byte>(0);
        }

        public ComData(ComData aComData)
        {
            this._Data = new List<byte>(aComData._Data);
        }

        public Object Clone()
        {
            return new ComData(this);
        }

        public List<Byte> Data
        {
            get
            {
                return this._Data;
            }
        }
    }
}
