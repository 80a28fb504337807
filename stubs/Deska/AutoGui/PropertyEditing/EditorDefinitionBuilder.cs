// Stand-in for the missing Deska framework: describes the properties an editor presenter offers for editing.
using System;
using System.Collections.Generic;

namespace Deska.AutoGui.PropertyEditing
{
    public class EditorPropertyDefinition
    {
        public string Id { get; set; }

        public Type PropertyType { get; set; }

        public string Category { get; set; }

        public string Description { get; set; }
    }

    public class EditorDefinitionBuilder
    {
        private readonly List<EditorPropertyDefinition> properties = new List<EditorPropertyDefinition>();
        private string currentCategory;

        public IList<EditorPropertyDefinition> Properties
        {
            get { return this.properties; }
        }

        public EditorDefinitionBuilder UseCategory(string category)
        {
            this.currentCategory = category;
            return this;
        }

        public EditorDefinitionBuilder Add<T>(string propertyId)
        {
            EditorPropertyDefinition property = new EditorPropertyDefinition();
            property.Id = propertyId;
            property.PropertyType = typeof(T);
            property.Category = this.currentCategory;
            this.properties.Add(property);
            return this;
        }

        public EditorDefinitionBuilder Description(string description)
        {
            this.properties[this.properties.Count - 1].Description = description;
            return this;
        }

        public void Finish()
        {
        }
    }
}
