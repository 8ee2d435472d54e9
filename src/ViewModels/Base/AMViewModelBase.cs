/*
 * Common base for the recorder's step view models, built on MVVM Light's ViewModelBase and
 * requiring a messenger. Each RaisePropertyChanged overload here forwards to the base
 * notification. Unless isDirty is false, it then sends a DirtyMessage through the same messenger,
 * so ordinary property changes also flag unsaved work. Subclasses also get two helpers: a copy of
 * a control's accessible properties with the Value blanked, and a way to stamp a step's version id
 * into its comment text or its XML.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using BelveNex.Accessibility;
using BelveNex.Recorder.Core.Messages;
using BelveNex.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;


namespace BelveNex.Recorder.Core.ViewModels.Base
{
    public abstract class AMViewModelBase : ViewModelBase
    {
        protected AMViewModelBase(IMessenger messenger) : base(messenger)
        {
            if (messenger == null)
            {
                throw new ArgumentNullException(nameof(messenger));
            }
        }

        /// <summary>
        /// Returns a new list, and a null control gives an empty one. A property named exactly
        /// "Value" is replaced by a new one with an empty value and false as its last argument.
        /// Others are added as the same instances, so the list keeps the control's order.
        /// </summary>
        protected virtual IList<AccessibleProperty> GetAccessibleProperties(INode control)
        {
            List<AccessibleProperty> properties = new List<AccessibleProperty>();

            if (control != null)
            {
                foreach (AccessibleProperty property in control.Properties)
                {
                    if (property.Name == "Value")
                    {
                        properties.Add(new AccessibleProperty(property.Name, string.Empty, false));
                    }
                    else
                    {
                        properties.Add(property);
                    }
                }
            }

            return properties;
        }

        /// <summary>
        /// For a Comment step, rewrites its Body so that it ends with "AM_VERSIONID=" followed by
        /// VersionId. For any other step, casts it to ExecutableStep, which throws if the step is
        /// neither, and sets the AM_VERSIONID attribute on the root element of its Aml.
        /// </summary>
        protected virtual void ApplyVersionIdAttribute(IStep iStep)
        {
            XmlDocument xmlDocument = new XmlDocument {PreserveWhitespace = true};

            if (iStep is BelveNex.Tasks.Comment comment)
            {
                // Each '-' is turned into "&#45;" for the comment node and turned back at the end,
                // so dashes in the body come out unchanged.
                XmlComment xmlComment = xmlDocument.CreateComment(comment.Body.Replace("-", "&#45;"));
                if (xmlComment.InnerText.Contains("AM_VERSIONID"))
                {
                    // Keeps only the text before the first "AM_VERSIONID=", dropping the old id
                    // and anything after it. For example, body "Login AM_VERSIONID=7" with
                    // VersionId "8" becomes "Login AM_VERSIONID=8". If the name appears without
                    // "=", the split leaves the text whole and an id is appended after it.
                    string[] splitCommentText = xmlComment.InnerText.Split(new []{$"{"AM_VERSIONID"}="}, StringSplitOptions.None);
                    xmlComment.InnerText = splitCommentText[0];
                }
                xmlComment.InnerText += $"{"AM_VERSIONID"}={comment.VersionId}";

                comment.Body = xmlComment.InnerText.Replace("&#45;", "-");
            }
            else
            {
                ExecutableStep executableStep = (ExecutableStep)iStep;

                // Throws XmlException if Aml is not well-formed XML.
                xmlDocument.LoadXml(executableStep.Aml);

                XmlElement xmlElement = xmlDocument.DocumentElement;
                XmlAttribute xmlAttribute = null;

                if (xmlElement.Attributes != null)
                {
                    xmlAttribute = xmlElement.Attributes["AM_VERSIONID"];
                }

                // A missing attribute is created on the root, so every executable step ends up
                // carrying one.
                if (xmlAttribute == null)
                {
                    xmlAttribute = xmlElement.OwnerDocument.CreateAttribute("AM_VERSIONID");

                    xmlElement.Attributes.Append(xmlAttribute);
                }

                xmlAttribute.Value = executableStep.VersionId;

                // Only the root element's outer XML is written back, so anything outside it, such
                // as an XML declaration, is not kept.
                executableStep.Aml = xmlElement.OuterXml;
            }
        }

        /// <summary>
        /// The overloads differ only in how the name and values are passed. isDirty defaults to
        /// true, so a caller passes false to notify without marking the document dirty.
        /// </summary>
        public void RaisePropertyChanged<T>(
            [CallerMemberName] string propertyName = null,
            T oldValue = default(T),
            T newValue = default(T),
            bool broadcast = false,
            bool isDirty = true)
        {
            base.RaisePropertyChanged(propertyName, oldValue, newValue, broadcast);

            if (isDirty)
            {
                MessengerInstance.Send(new DirtyMessage { IsDirty = true });
            }
        }

        public void RaisePropertyChanged([CallerMemberName] String propertyName = null, bool isDirty = true)
        {
            base.RaisePropertyChanged(propertyName);

            if (isDirty)
            {
                MessengerInstance.Send(new DirtyMessage { IsDirty = true });
            }
        }

        /// <summary>
        /// Taking isDirty first lets a caller pass it by position while the compiler still fills in
        /// the calling member's name.
        /// </summary>
        public void RaisePropertyChanged(bool isDirty, [CallerMemberName] String propertyName = null)
        {
            base.RaisePropertyChanged(propertyName);

            if (isDirty)
            {
                MessengerInstance.Send(new DirtyMessage { IsDirty = true });
            }
        }

        public void RaisePropertyChanged<T>(
            System.Linq.Expressions.Expression<Func<T>> propertyExpression,
            T oldValue,
            T newValue,
            bool broadcast,
            bool isDirty = true)
        {
            base.RaisePropertyChanged(propertyExpression, oldValue, newValue, broadcast);

            if (isDirty)
            {
                MessengerInstance.Send(new DirtyMessage { IsDirty = true });
            }
        }
    }
}
