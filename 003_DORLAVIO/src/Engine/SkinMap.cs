/*
 * Maps item ids to other ids, optionally per language. A SkinMapItem holds one id, language and
 * target, read from and written to XML attributes, and SkinMapList loads every child element of a
 * node as such an item. GetMapTo resolves an id by preferring an entry for the given language,
 * then a language-neutral entry, and otherwise returns the id itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DORLAVIO.Forms;

namespace DORLAVIO.Engine
{
    public class SkinMapItem : ICloneable, ISkinSerialiable
    {
        #region private field
        /// <summary>
        /// A language of 0 marks an entry that applies to any language in GetMapTo.
        /// </summary>
        private int _Id;
        private int _MapTo;
        private int _LangId;
        #endregion

        public SkinMapItem() { }
        public SkinMapItem(SkinMapItem Source)
            : this()
        {
            Assign(Source);
        }

        public void Assign(SkinMapItem Source)
        {
            this._Id = Source._Id;
            this._MapTo = Source._MapTo;
            this._LangId = Source._LangId;
        }

        #region ICloneable 成员

        public object Clone()
        {
            return new SkinMapItem(this);
        }

        #endregion

        #region ISkinSerialiable 成员

        /// <summary>
        /// Missing attributes give 0. The attribute names, including the lower-case t in Mapto,
        /// must match those used in SaveToTag.
        /// </summary>
        public bool LoadFromTag(System.Xml.XmlElement Node)
        {
            this._Id = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "Id"), 0);
            this._LangId = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "LangId"), 0);
            this._MapTo = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "Mapto"), 0);
            return true;
        }

        public bool SaveToTag(System.Xml.XmlElement Node)
        {
            Node.SetAttribute("Id", this._Id.ToString());
            Node.SetAttribute("LangId", this._LangId.ToString());
            Node.SetAttribute("Mapto", this._MapTo.ToString());
            return true;
        }
        #endregion

        [DefaultValue(0)]
        public int Id
        {
            get { return this._Id; }
            set { this._Id = value; }
        }

        [DefaultValue(0)]
        public int MapTo
        {
            get { return this._MapTo; }
            set { this._MapTo = value; }
        }

        [DefaultValue(0)]
        public int LangId
        {
            get { return this._LangId; }
            set { this._LangId = value; }
        }
    }



    public class SkinMapList : List<SkinMapItem>, ICloneable
    {
        public SkinMapList()
        {
        }

        public SkinMapList(SkinMapList Source)
            : this()
        {
            this.AddRange(Source);
        }

        /// <summary>
        /// Shares the item objects with Source rather than cloning them.
        /// </summary>
        public void Assign(SkinMapList Source)
        {
            this.Clear();
            this.AddRange(Source);
        }

        /// <summary>
        /// Clears earlier contents, then turns every element child into an item whatever its tag
        /// name; text and comment nodes are skipped.
        /// </summary>
        internal void LoadFromTag(System.Xml.XmlElement Node)
        {
            this.Clear();
            foreach (System.Xml.XmlNode n in Node.ChildNodes)
            {
                if (n.NodeType == System.Xml.XmlNodeType.Element)
                {
                    SkinMapItem item = new SkinMapItem();
                    item.LoadFromTag((System.Xml.XmlElement)n);
                    Add(item);
                }
            }
        }
        #region ICloneable 成员

        public object Clone()
        {
            return new SkinMapList(this);
        }

        #endregion
        /// <summary>
        /// Example: with entries (5, lang 2 → 9) and (5, lang 0 → 7), GetMapTo(5, 2) gives 9,
        /// GetMapTo(5, 3) gives 7 and GetMapTo(6, 2) gives 6. A LangID of 0 skips the first pass,
        /// and duplicate entries resolve to the first one in list order.
        /// </summary>
        public int GetMapTo(int Id, int LangID)
        {
            if (LangID != 0)
            {
                foreach (SkinMapItem m in this)
                {
                    if (m.Id == Id && m.LangId == LangID)
                    {
                        return m.MapTo;
                    }
                }
            }
            foreach (SkinMapItem m in this)
            {
                if (m.Id == Id && m.LangId == 0)
                {
                    return m.MapTo;
                }
            }
            return Id;
        }
    }
}
