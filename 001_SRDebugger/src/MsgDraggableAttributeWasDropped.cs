    /// <summary>
    /// Carries the dragged attribute copy to Hub listeners on drop; the reference is set only at
    /// construction.
    /// </summary>
    public class MsgDraggableAttributeWasDropped
    {
        public DraggableAttributeVC DraggableAttribute
        {
            get;
            private set;
        }

        public MsgDraggableAttributeWasDropped(DraggableAttributeVC draggableAttribute)
        {
            this.DraggableAttribute = draggableAttribute;
        }
    }
