/*
 * Picks a background brush for a file entry from its metadata. Offline configuration files get a
 * brush chosen by client data type, and every other FileMetadata gets white. The brushes are
 * looked up in the application resources once, during type initialisation, and kept in a static
 * table.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using GUIUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.FileAssignerArgs.Display.Metadata;

namespace PRIRORA.GUIUtils
{
    public class FileMetadataToBrushConverter : IValueConverter
    {
        public FileMetadataToBrushConverter()
        {
        }

        public static FileMetadataToBrushConverter Instance => s_instance;

        private static Brush FindBrush(string resourceKey)
        {
            // FindResource throws when the key is missing, and Application.Current must already
            // exist. The class must therefore first be used after the application's resources are
            // loaded.
            return (Brush)Application.Current.FindResource(resourceKey);
        }

        private static Brush GetOfflineConfigBrush(ClientDataType clientType)
        {
            // Client types that are not in the table fall back to white.
            return s_offlineConfigBrushes.ContainsKey(clientType)
                ? s_offlineConfigBrushes[clientType]
                : DefaultBrushResource;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is FileMetadata)
            {
                return value is OfflineConfigFileMetadata
                    ? GetOfflineConfigBrush((value as OfflineConfigFileMetadata).ClientType)
                    : DefaultBrushResource;
            }

            // Null and non-metadata values are traced with their type, blank for null, and give
            // UnsetValue.
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                "FileMetadataToBrushConverter: Cannot convert this type {0}", value?.GetType());
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                "FileMetadataToBrushConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }

        private static readonly FileMetadataToBrushConverter s_instance = new FileMetadataToBrushConverter();

        private static readonly Brush DefaultBrushResource = Brushes.White;

        /// <summary>
        /// Built after DefaultBrushResource, following textual order, during type initialisation. A
        /// failed lookup therefore surfaces as a TypeInitializationException on the first use of
        /// the class.
        /// </summary>
        private static readonly Dictionary<ClientDataType, Brush> s_offlineConfigBrushes = new Dictionary<ClientDataType, Brush>
        {
            {ClientDataType.AudioDatabase, FindBrush("IoDatabaseScopeBrush")},
            {ClientDataType.TempestEngine, FindBrush("TempestEngineScopeBrush")},
            {ClientDataType.ControlSurface, FindBrush("SurfaceScopeBrush")}
        };
    }
}
