SELECT Key, Value FROM Constants;
