UPDATE Constants SET Value = '{1}' WHERE Key = '{0}';
