/*
 * Stand-in for the part of System.Web.ModelBinding that Mono's System.Web lacks: the model
 * metadata that DateGreaterThanAttribute reads. Compiled into Act.Web.Http only off Windows, where
 * it takes the place of the framework's types. A property's Model is read from the current
 * instance by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace System.Web.ModelBinding
{
    public static class ModelMetadataProviders
    {
        public static ModelMetadataProvider Current { get; } = new ModelMetadataProvider();
    }

    public class ModelMetadataProvider
    {
        public ModelMetadata GetMetadataForType(Func<object> modelAccessor, Type modelType)
        {
            return new ModelMetadata(modelAccessor, modelType, null);
        }
    }

    public class ModelMetadata
    {
        private readonly Func<object> modelAccessor;

        public ModelMetadata(Func<object> modelAccessor, Type modelType, string propertyName)
        {
            this.modelAccessor = modelAccessor;
            this.ModelType = modelType;
            this.PropertyName = propertyName;
        }

        public Type ModelType { get; private set; }

        public string PropertyName { get; private set; }

        public object Model => this.modelAccessor?.Invoke();

        public IEnumerable<ModelMetadata> Properties => this.ModelType
            .GetProperties()
            .Select(p => new ModelMetadata(() => p.GetValue(this.Model), p.PropertyType, p.Name));
    }
}
