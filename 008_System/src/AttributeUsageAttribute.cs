namespace System {
    /// <summary>
    /// Where an attribute class may be applied, whether more than one may be applied to one
    /// target and whether it is inherited (true unless set).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class AttributeUsageAttribute : Attribute {
        internal AttributeTargets m_attributeTarget;
        private bool m_allowMultiple;
        private bool m_inherited = true;

        public AttributeUsageAttribute(AttributeTargets validOn) {
            m_attributeTarget = validOn;
        }

        public bool AllowMultiple {
            get { return m_allowMultiple; }
            set { m_allowMultiple = value; }
        }

        public bool Inherited {
            get { return m_inherited; }
            set { m_inherited = value; }
        }
    }
}
